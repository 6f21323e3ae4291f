/*
 * Carries a routed message as seven strings (source and destination names, each with an address
 * and port, plus a body) and converts it to and from a small XML string. ToString nests saddress
 * inside source and daddress inside destin, then writes body. The string constructor reads that
 * shape back by element name. A static flag set through indented controls layout for every
 * instance's ToString output. Main runs a round trip: fill the fields, serialize, parse back and
 * print each field.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace ADAM_Executive_Prototype
{
    /////////////////////////////////////////////////////////////
    // defines Message data structure
    // - public properties available for inspection
    // - converts to/from XML string

    public class Message
    {
        private string source_;
		private string saddr_, sport_;
        private string destin_;
		private string daddr_, dport_;
        private string body_;
		/// <summary>
		/// Static, so one setting is shared by all messages and changing it affects every later
		/// ToString call.
		/// </summary>
		private static bool formatted = false;
		public static void indented(bool form)
		{
			formatted = form;
		}

		public string source
		{
			get { return source_; }
			set { source_ = value; }
		}
		public string saddr
		{
			get { return saddr_; }
			set { saddr_ = value; }
		}
		public string sport
		{
			get { return sport_; }
			set { sport_ = value; }
		}
		public string destin
		{
			get { return destin_; }
			set { destin_ = value; }
		}
		public string daddr
		{
			get { return daddr_; }
			set { daddr_ = value; }
		}
		public string dport
		{
			get { return dport_; }
			set { dport_ = value; }
		}
		public string body
		{
			get { return body_; }
			set { body_ = value; }
		}

		public Message() { }

        /// <summary>
        /// Strings are immutable, so this field-by-field copy gives a message whose later edits
        /// never reach the original.
        /// </summary>
        public Message copy()
        {
            Message newMessage = new Message();
            newMessage.source = source;
            newMessage.saddr = saddr;
            newMessage.sport = sport;
            newMessage.destin = destin;
            newMessage.daddr = daddr;
            newMessage.dport = dport;
            newMessage.body = body;

            return newMessage;
            
        }


        public Message(string source, string destin, string body)
        {
            this.source = source;
            this.destin = destin;
            this.body = body;
        }


        /// <summary>
        /// Only the two names and the body change; saddr, sport, daddr and dport keep whatever this
        /// message already held.
        /// </summary>
        public void reuse(string source, string destin, string body)
        {
            this.source = source;
            this.destin = destin;
            this.body = body;
        }

        /// <summary>
        /// Reads only msg, never this, and returns a new message with the two ends exchanged and
        /// the body kept: a message from MBUI at port 2048 to MBLIB at 2049 yields one from MBLIB
        /// at 2049 to MBUI at 2048.
        /// </summary>
        public Message swap(Message msg)
        {
            Message newMessage = new Message();
            newMessage.body = msg.body;
            newMessage.source = msg.destin;
            newMessage.saddr = msg.daddr;
            newMessage.sport = msg.dport;
            newMessage.destin = msg.source;
            newMessage.daddr = msg.saddr;
            newMessage.dport = msg.sport;
            return newMessage;
        }

		/// <summary>
		/// Every field starts empty so that elements missing from the input read back as empty
		/// strings instead of null.
		/// </summary>
		public Message(string msg)
		{
			body = "";
			source = "";
			saddr = "";
			sport = "";
			destin = "";
			daddr = "";
			dport = "";

			XmlDocument doc = new XmlDocument();
			// Without a resolver, loading does not fetch external resources the text refers to.
			doc.XmlResolver = null;
			// Malformed XML makes LoadXml throw, and the exception leaves the constructor.
			doc.LoadXml(msg);
			// Visits every element in document order and matches by name alone, so nesting is not
			// checked, unknown names are skipped and a repeated element overwrites the earlier
			// value.
			XmlNodeList nl = doc.GetElementsByTagName("*");
			foreach (XmlNode n in nl)
			{
				XmlAttributeCollection xc = null;
				switch (n.Name)
				{
					case "msg":
						break;
					case "source":
						xc = n.Attributes;
						foreach (XmlAttribute xa in xc)
							if (xa.Name == "type")
								source = xa.Value;
						break;
					case "saddress":
						xc = n.Attributes;
						foreach (XmlAttribute xa in xc)
						{
							if (xa.Name == "ip")
								saddr = xa.Value;
							if (xa.Name == "port")
								sport = xa.Value;
						}
						break;
					case "destin":
						xc = n.Attributes;
						foreach (XmlAttribute xa in xc)
							if (xa.Name == "type")
								destin = xa.Value;
						break;
					case "daddress":
						xc = n.Attributes;
						foreach (XmlAttribute xa in xc)
						{
							if (xa.Name == "ip")
								daddr = xa.Value;
							if (xa.Name == "port")
								dport = xa.Value;
						}
						break;
					case "body":
						// InnerText joins all text beneath body, so any child markup is flattened
						// to plain text.
						body = n.InnerText;
						break;
					default:
						break;
				}
			}
		}

        public override string ToString()
        {
			// use StringWriter so output goes to string

			StringWriter writer = new StringWriter();
			XmlTextWriter xml = new XmlTextWriter(writer);
			if (formatted)
				xml.Formatting = Formatting.Indented;
			else
				xml.Formatting = Formatting.None;
			// Element and attribute names here must match the names the string constructor looks
			// for, or fields are lost on parsing.
			xml.WriteStartElement("msg");
			xml.WriteStartElement("source");
			xml.WriteAttributeString("type", source);
			xml.WriteStartElement("saddress");
			xml.WriteAttributeString("ip", saddr);
			xml.WriteAttributeString("port", sport);
			xml.WriteEndElement();
			xml.WriteEndElement();
			xml.WriteStartElement("destin");
			xml.WriteAttributeString("type", destin);
			xml.WriteStartElement("daddress");
			xml.WriteAttributeString("ip", daddr);
			xml.WriteAttributeString("port", dport);
			xml.WriteEndElement();
			xml.WriteEndElement();
			xml.WriteElementString("body", body);
			xml.WriteEndElement();
			string temp = writer.ToString();
			xml.Close();
			writer.Close();
			return temp;
		}

        static void Main(string[] args)
        {
            Console.Write("\n  Test MessageMaker ");
            Console.Write("\n ===================\n");
            Message msg = new Message();
			msg.source = "MBUI";
			msg.saddr = "localhost";
			msg.sport = "2048";
			msg.destin = "MBLIB";
			msg.daddr = "localhost";
			msg.dport = "2049";
			msg.body = "some action required";
			Console.Write("\n  {0}", msg);
			Console.Write("\n");
			Message newMsg = new Message(msg.ToString());
			Console.Write("\n  source = {0}", newMsg.source);
			Console.Write("\n  saddr  = {0}", newMsg.saddr);
			Console.Write("\n  sport  = {0}", newMsg.sport);
			Console.Write("\n  destin = {0}", newMsg.destin);
			Console.Write("\n  daddr  = {0}", newMsg.daddr);
			Console.Write("\n  dport  = {0}", newMsg.dport);
			Console.Write("\n  body   = {0}", newMsg.body);
			Console.Write("\n\n");
        }
    }
}
