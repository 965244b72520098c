using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alvotor.Utilities.Extensions;
using EltaTo.Media;
using EltaTo.Media.Extensions;
using EltaTo.Media.Generic;

namespace EltaTo.Media.Video
{
    /// <summary>
    /// This class represents all the information about a video medium (movies, TV programs, etc.).
    /// </summary>
    [DataContract(Name = "VMediumEnvelope", Namespace = "http://www.alvotor.com/draderex/2012")]
    public class VMediumEnvelope
    {

        [DataMember]
        private VMedium _vmedium;

        /// <summary>
        /// Gets the medium.
        /// </summary>
        /// <value>
        /// The medium.
        /// </value>
        public VMedium Medium
        {
            get { return _vmedium; }
            private set { _vmedium = value; }
        }

        [DataMember]
        private Guid _primaryVProgramGuid = Guid.Empty;

        /// <summary>
        /// Gets the primary V program GUID.
        /// </summary>
        /// <value>
        /// The primary V program GUID.
        /// </value>
        public Guid PrimaryVProgramGuid
        {
            get { return _primaryVProgramGuid; }
            private set { _primaryVProgramGuid = value; }
        }

        /// <summary>
        /// Gets the primary V program.
        /// </summary>
        /// <value>
        /// The primary V program.
        /// </value>
        public VProgram PrimaryVProgram
        {
            get
            {
                foreach (VProgram p in Programs)
                {
                    if (p.Guid.Equals(_primaryVProgramGuid))
                    {
                        return p;
                    }
                }
                return null;
            }
        }

        [DataMember]
        private List<VProgram> _vprograms = new List<VProgram>();

        /// <summary>
        /// Gets the programs.
        /// </summary>
        /// <value>
        /// The programs.
        /// </value>
        public List<VProgram> Programs
        {
            get { return _vprograms; }
            private set { _vprograms = value; }
        }

        /// <summary>
        /// Finds the program.
        /// </summary>
        /// <param name="programGuid">The program GUID.</param>
        public VProgram FindProgram(Guid programGuid)
        {
            foreach (VProgram p in Programs)
            {
                if (p.Guid.Equals(programGuid))
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VMediumEnvelope"/> class.
        /// </summary>
        public VMediumEnvelope()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VMediumEnvelope"/> class.
        /// </summary>
        /// <param name="primaryVProgramGuid">The primary VProgram GUID.</param>
        /// <param name="vmedium">The vmedium.</param>
        public VMediumEnvelope(Guid primaryVProgramGuid, VMedium vmedium)
            : base()
        {
            PrimaryVProgramGuid = primaryVProgramGuid;
            Medium = vmedium;
        }

        /// <summary>
        /// Sorts this instance.
        /// </summary>
        public void Sort()
        {
            Programs.Sort(new VProgramSETComparer());
        }

        #region comparers

        private class VProgramSETComparer : IComparer<VProgram>
        {
            public int Compare(VProgram x, VProgram y)
            {
                if (x == null)
                {
                    return 0;
                }
                if (y == null)
                {
                    return 0;
                }
                int c;
                c = x.Series.CompareTo(y.Series);
                if (c == 0)
                {
                    c = x.Episode.CompareTo(y.Episode);
                    if (c == 0)
                    {
                        c = x.TitleSort.CompareTo(y.TitleSort);
                    }
                }
                return c;
            }
        }

        #endregion comparers
    }
}
