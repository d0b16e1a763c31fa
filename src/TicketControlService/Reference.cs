// Client proxy of the ticket service (TicketControl.asmx), in the form a web reference gives it:
// SOAP 1.1, document/literal, namespace http://tempuri.org/.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace RalvaVik.TicketControlService
{
    /// <summary>
    /// No Url is set here; every call goes to whatever the inherited Url holds when it is made.
    /// </summary>
    [WebServiceBinding(Name = "TicketControlSoap", Namespace = "http://tempuri.org/")]
    public class TicketControl : SoapHttpClientProtocol
    {
        /// <summary>
        /// Wrapped style sends the arguments as child elements named like the parameters inside an
        /// element named after the operation; Invoke returns the reply's values and index 0 is the
        /// result.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetGateInfo", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public Gate GetGateInfo(long gateId)
        {
            return (Gate)Invoke("GetGateInfo", new object[] { gateId })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/GetGateList", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public Gate[] GetGateList()
        {
            // The operation takes no parameters, so the argument array is empty.
            return (Gate[])Invoke("GetGateList", new object[0])[0];
        }

        /// <summary>
        /// The StatusEnum argument is serialized by member name, for example ErrorGate.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetColor", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int GetColor(StatusEnum status)
        {
            return (int)Invoke("GetColor", new object[] { status })[0];
        }

        /// <summary>
        /// The WAV bytes travel base64-encoded in the result element; the return attribute makes
        /// the serializer decode them back to bytes.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetSoundFile", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(DataType = "base64Binary")]
        public byte[] GetSoundFile(StatusEnum status)
        {
            return (byte[])Invoke("GetSoundFile", new object[] { status })[0];
        }

        /// <summary>
        /// The scanned text and gate go as they are; verdict text, status and ticket count come
        /// back together in one ControlResult.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/CheckInput", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ControlResult CheckInput(string input, long gateId)
        {
            return (ControlResult)Invoke("CheckInput", new object[] { input, gateId })[0];
        }
    }

    /// <summary>
    /// Public fields map to child elements of the same name; an element missing from the reply
    /// leaves its field at the default (0, null, false).
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class Gate
    {
        public long Id;
        public long LocalizationId;
        public string Name;
        public bool Active;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class ControlResult
    {
        public string Message;
        public StatusEnum Status;
        public int TicketCount;
    }

    /// <summary>
    /// Members are sent and read by name, so their order does not affect the wire; a status name
    /// missing here makes reading the reply fail.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public enum StatusEnum
    {
        ErrorTransaction,
        ErrorCinema,
        ErrorUsedTicket,
        ErrorEventNotStarted,
        ErrorEventEnded,
        ErrorGate,
        Correct,
    }
}
