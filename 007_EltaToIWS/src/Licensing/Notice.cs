/*
 * Holds a message tied to a software serial number, together with an Id and an expiry time,
 * serialized as a data contract. Unlike License, it carries no configuration-serializer
 * attributes, and its text form is the message alone.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Alvotor.Utilities.ConfigurationSerializer;

using EltaTo.IWS.Common.Database.Data.Base;

namespace EltaTo.IWS.Licensing
{
    [DataContract(Name = "Notice", Namespace = "http://www.alvotor.com/draderex/2012")]
    public class Notice : BaseRecordCE
    {

        private long _id;

        [DataMember]
        public long Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }

        /// <summary>
        /// Defaults to construction time, so a new notice already sits at its expiry moment until
        /// Expires is set.
        /// </summary>
        private DateTime _expires = DateTime.Now;

        [DataMember]
        public DateTime Expires
        {
            get
            {
                return this._expires;
            }
            set
            {
                this._expires = value;
            }
        }

        /// <summary>
        /// Null assignments are ignored, here and for Message, so both stay non-null and ToString
        /// returns at least an empty string.
        /// </summary>
        private string _swSerialNo = "";

        [DataMember]
        public string SwSerialNo
        {
            get
            {
                return this._swSerialNo;
            }
            set
            {
                if (value != null) { this._swSerialNo = value; }
            }
        }

        private string _message = "";

        [DataMember]
        public string Message
        {
            get
            {
                return this._message;
            }
            set
            {
                if (value != null) { this._message = value; }
            }
        }

        public Notice()
        {

        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.Message);
            return sb.ToString();
        }
    }
}
