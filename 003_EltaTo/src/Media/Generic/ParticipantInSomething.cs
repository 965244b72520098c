/*
 * Pairs a Participant with a rank and a kind, orders such pairs by kind and then by rank, and
 * builds comma-separated display lists with an optional cap. It implements INotifyPropertyChanged
 * with a lock-guarded event. The shown setters raise no notifications, so a change is announced
 * only through TriggerPropertyChanged or a subclass calling NotifyOnPropertyChanged.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Threading;

/* Note: Don't use databinding on rank because of the editor that reorder participants
        left me unable to edit the field as the rank is updated before the editor
        was up...
*/

namespace EltaTo.Media.Generic
{
  [DataContract(Namespace = "http://www.alvotor.com/draderex/2012", Name = "ParticipantInSomething")]
  public class ParticipantInSomething : IComparable<ParticipantInSomething>, INotifyPropertyChanged
  {
    private int _rank;
    private ParticipantKind _kind;
    /// <summary>
    /// The constructor replaces this default. It only matters when an object is built without
    /// running the constructor.
    /// </summary>
    private Participant _participant = new Participant("");
    protected PropertyChangedEventHandler _onPropertyChanged;
    private object _eventLocker = new object();

    [DataMember]
    public int Rank
    {
      get
      {
        return _rank;
      }
      set
      {
        // Negative ranks are clamped to 0, so Rank is never below zero.
        if (value < 0)
          _rank = 0;
        else
          _rank = value;
      }
    }

    [DataMember]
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

    [DataMember]
    public Participant Part
    {
      get
      {
        return _participant;
      }
      set
      {
        _participant = value;
      }
    }

    /// <summary> Locker for event accessors. </summary>
    protected object EventLocker
    {
      get
      {
        // DataContractSerializer skips constructors and field initializers, so after
        // deserialization this field is null and is created here on first use.
        if (_eventLocker == null)
          _eventLocker = new object();

        return _eventLocker;
      }
    }

    /// <summary>Event when a property is changed.</summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
      add
      {
        lock (EventLocker)
        {
          _onPropertyChanged += value;
        }
      }
      remove
      {
        lock (EventLocker)
        {
          // Passing null detaches every handler at once, not just one.
          if (value == null)
            _onPropertyChanged = null;
          else
            _onPropertyChanged -= value;
        }
      }
    }


    /// <summary> Fires a property change notification event. </summary>
    protected virtual void NotifyOnPropertyChanged(String propertyName)
    {
      // An empty name is ignored, so this cannot send the empty-name notification for all
      // properties.
      if (String.IsNullOrEmpty(propertyName))
        return;

      PropertyChangedEventHandler handler;
      bool lockTaken = false;

      try
      {
        // Grab the handler variable in a thread-safe way
        Monitor.Enter(EventLocker, ref lockTaken);
        handler = _onPropertyChanged;
      }
      finally
      {
        // Unlock the lock
        if (lockTaken)
          Monitor.Exit(EventLocker);
      }

      // The handler is invoked outside the lock, so a handler may subscribe or unsubscribe without
      // blocking. A handler removed after the copy was taken still receives this call.
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }


    /// <summary>
    /// Use this function to manually trigger the Property Changed Event
    /// </summary>
    public void TriggerPropertyChanged(string propertyName)
    {
      NotifyOnPropertyChanged(propertyName);
    }


    // ========================================================
    // Constructor
    public ParticipantInSomething(int rank = 0, ParticipantKind kind = ParticipantKind.Unknown, string name = "")
    {
      // Going through the setters applies the negative-rank clamp to constructor input as well.
      this.Rank = rank;
      this.Kind = kind;
      this.Part = new Participant(name);
    }

    public override string ToString()
    {
      return "Participant: " + this.Rank + ": " + _participant.Display + " (" + this.Kind + ")";
    }

    public static string ToString(ParticipantInSomething[] participants)
    {
      if (participants == null)
        return "";

      StringBuilder value = new StringBuilder();
      int count = 0;
      foreach (var participant in participants)
      {
        count += 1;
        value.Append(participant.Part.Display);

        if (count != participants.Count())
          value.Append(", ");
      }

      return value.ToString();
    }
    public static string ToString(ParticipantInSomething[] participants, int limit)
    {
      if (participants == null)
        return "";

      StringBuilder value = new StringBuilder();
      int count = 0;

      // A limit of zero or less yields "".
      for (int i = 0; (i < limit) && (i < participants.Count()); ++i)
      {
        ParticipantInSomething participant = participants[i];

        count += 1;
        value.Append(participant.Part.Display);

        // With 5 items and a limit of 3 the result is "A, B, C...". With 3 items and a limit of 3
        // it is "A, B, C", because the last item gets no marker.
        if (count != participants.Count())
          if (count == limit)
            value.Append("...");
          else
            value.Append(", ");
      }

      return value.ToString();
    }

    public static string ToString(Participant[] participants)
    {
      if (participants == null)
        return "";

      StringBuilder value = new StringBuilder();
      int count = 0;
      foreach (var participant in participants)
      {
        count += 1;
        value.Append(participant.Display);

        if (count != participants.Count())
          value.Append(", ");
      }

      return value.ToString();
    }
    public static string ToString(Participant[] participants, int limit)
    {
      if (participants == null)
        return "";

      StringBuilder value = new StringBuilder();
      int count = 0;

      for (int i = 0; (i < limit) && (i < participants.Count()); ++i)
      {
        Participant participant = participants[i];

        count += 1;
        value.Append(participant.Display);

        if (count != participants.Count())
          if (count == limit)
            value.Append("...");
          else
            value.Append(", ");
      }

      return value.ToString();
    }

    // IComparable<ParticipantInSomething>
    public int CompareTo(ParticipantInSomething other)
    {
      // A null other compares as equal.
      if (other == null)
        return 0;

      else if (this.Kind > other.Kind)
        return 1;
      else if (this.Kind < other.Kind)
        return -1;
      else if (this.Rank > other.Rank)
        return 1;
      else if (this.Rank < other.Rank)
        return -1;
      else
        return 0;
    }
  }
}
