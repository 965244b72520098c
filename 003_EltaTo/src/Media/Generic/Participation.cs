/*
 * Extends Participant with a kind. Equality, hashing and ordering then depend on both the name and
 * the kind.
 */
using System;
using Alvotor.Utilities.Extensions;
using System.Runtime.Serialization;

namespace EltaTo.Media.Generic
{
  [DataContract(Namespace = "http://www.alvotor.com/draderex/2012", Name = "Participation")]
  public class Participation : Participant, IComparable
  {
    /// <summary>
    /// Kind has no DataMember attribute, so DataContract serialization leaves it out.
    /// </summary>
    private ParticipantKind _kind;

    public ParticipantKind Kind
    {
      get
      {
        return _kind;
      }
      set
      {
        _kind = value;
      }
    }


    // ========================================================
    // Constructor
    public Participation(string name = "", ParticipantKind kind = ParticipantKind.Unknown)
      : base("")
    {
      this.Name = name;
      this.Kind = kind;
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      if (!(obj is Participation))
        return false;

      Participation participation = (Participation)obj;
      // Both the same kind and the same name ignoring case are required.
      if (participation.Kind == this.Kind && participation.Name.ToUpper() == this.Name.ToUpper())
        return true;
      else
        return false;
    }

    public override int GetHashCode()
    {
      return this.ToString().ToUpper().GetHashCode();
    }

    // IComparable Entities
    public new int CompareTo(object obj)
    {
      if (obj == null)
        return 0;

      // Optimize for slow cast exception
      if (!(obj is Participation))
        return 0;

      Participation participation = (Participation)obj; // will not throw exception
      return this.ToString().CompareTo(participation.ToString());
    }

    public override string ToString()
    {
      return this.Display + " (" + this.Kind + ")";
    }


  }

}
