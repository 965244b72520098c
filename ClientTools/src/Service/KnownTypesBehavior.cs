using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace EltaTo.DRADEREX.ClientTools.Service
{
    /// <summary>
    /// Hands every serializer of an operation its known types (the series, mediums and programs a
    /// MediaItem stands for), which Mono's WCF passes on for asynchronous operations only.
    /// </summary>
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription _operation;

        public KnownTypesBehavior(OperationDescription operation)
            : base(operation)
        {
            _operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, _operation.KnownTypes.Union(knownTypes ?? new Type[0]).ToList());
        }

        /// <summary>Puts the behaviour on every operation of the endpoint's contract, client or service side.</summary>
        public static void ApplyTo(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
        }
    }
}
