using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Alvotor.Utilities.Cloning
{
	public static class CloneTool
	{
		/// <summary>
		/// Makes a deep copy of an object that is serializable using the Data Contract Serializer.
		/// </summary>
		/// <typeparam name="T">The type of the object that will be cloned.</typeparam>
		/// <param name="source">The object that will be cloned.</param>
		public static T SCloneDC<T>(T source)
		{
			if (ReferenceEquals(source, null))
			{
				return default(T);
			}

			using (MemoryStream stream = new MemoryStream())
			{
				DataContractSerializer formatter =
					new DataContractSerializer(typeof (T));
				formatter.WriteObject(stream, source);
				stream.Seek(0, SeekOrigin.Begin);
				return (T) formatter.ReadObject(stream);
			}
		}

		/// <summary>
		/// Makes a deep copy of an object that is serializable using the Binary Formatter.
		/// </summary>
		/// <typeparam name="T">The type of the object that will be cloned.</typeparam>
		/// <param name="source">The object that will be cloned.</param>
		public static T SCloneB<T>(T source)
		{
			if (!typeof(T).IsSerializable)
			{
				throw new System.ArgumentException("The type must be serializable.", "source");
			}

			if (ReferenceEquals(source, null))
			{
				return default(T);
			}

			using (Stream stream = new MemoryStream())
			{
				IFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream, source);
				stream.Seek(0, SeekOrigin.Begin);
				return (T) formatter.Deserialize(stream);
			}
		}
	}
}
