/*
 * Defines the SOAP contract for four mailbox operations and a client that forwards each call
 * through a WCF channel. A caller builds a Send, Get, Confirm or Poll request, each carrying an
 * Authorization block and a ClientApplication block, and gets back one Response whose members
 * report success, an error, listed messages, polling limits or an XML envelope. Send, Get and
 * Confirm carry their payload as a raw XmlElement, so the envelope's content is built and read
 * outside these types. With XmlSerializerFormat, the plain public properties are mapped straight
 * to the message XML.
 */
using System.ServiceModel;
using System.Xml;

namespace trida_2_3
{
    /// <summary>
    /// Client of the customs' web service (CominHub): the contract, its messages and the client
    /// class, with the members that trida_001_metody uses. The endpoints "Provozni" and
    /// "Testovaci" are set in the application's config file.
    /// </summary>
    [ServiceContract]
    [XmlSerializerFormat]
    public interface ICominHub
    {
        [OperationContract]
        Response ProcessSend(Send Send);

        [OperationContract]
        Response ProcessGet(Get Get);

        [OperationContract]
        Response ProcessConfirm(Confirm Confirm);

        [OperationContract]
        Response ProcessPoll(Poll Poll);
    }

    /// <summary>
    /// The binding comes from the named endpoint in config, and remoteAddress replaces that
    /// endpoint's address. ClientBase creates the channel, so errors from the service or the
    /// transport reach the caller as exceptions thrown from these methods.
    /// </summary>
    public class CominHubClient : ClientBase<ICominHub>, ICominHub
    {
        public CominHubClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        /// <summary>
        /// Each method passes its request straight to the channel, with no checks or retries.
        /// </summary>
        public Response ProcessSend(Send Send) { return Channel.ProcessSend(Send); }

        public Response ProcessGet(Get Get) { return Channel.ProcessGet(Get); }

        public Response ProcessConfirm(Confirm Confirm) { return Channel.ProcessConfirm(Confirm); }

        public Response ProcessPoll(Poll Poll) { return Channel.ProcessPoll(Poll); }
    }

    /// <summary>Communication permit and its password.</summary>
    public class Authorization
    {
        /// <summary>
        /// Both values travel as plain strings in the message body, so any protection depends on
        /// the binding set for the endpoint.
        /// </summary>
        public string CommunicationID { get; set; }
        public string Password { get; set; }
    }

    /// <summary>Name and version of the client application.</summary>
    public class ClientApplication
    {
        public string Identification { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Under XmlSerializer's Specified pattern, a false value here leaves the derived classes'
        /// Language member out of the written XML.
        /// </summary>
        public bool LanguageSpecified { get; set; }
    }

    public class Send
    {
        public Send_Authorization Authorization { get; set; }
        public Send_ClientApplication ClientApplication { get; set; }
        public XmlElement EcrEnvelope { get; set; }
    }

    public class Send_Authorization : Authorization { }

    public class Send_ClientApplication : ClientApplication
    {
        public Send_ClientApplication_Language Language { get; set; }
    }

    /// <summary>
    /// CS is the only member and also the enum's default value, so Language is always CS whenever
    /// it is written.
    /// </summary>
    public enum Send_ClientApplication_Language { CS }

    public class Get
    {
        public Get_Authorization Authorization { get; set; }
        public Get_ClientApplication ClientApplication { get; set; }
        public XmlElement EcrEnvelope { get; set; }
    }

    public class Get_Authorization : Authorization { }

    public class Get_ClientApplication : ClientApplication
    {
        public Get_ClientApplication_Language Language { get; set; }
    }

    public enum Get_ClientApplication_Language { CS }

    public class Confirm
    {
        public Confirm_Authorization Authorization { get; set; }
        public Confirm_ClientApplication ClientApplication { get; set; }
        public XmlElement EcrEnvelope { get; set; }
    }

    public class Confirm_Authorization : Authorization { }

    public class Confirm_ClientApplication : ClientApplication
    {
        public Confirm_ClientApplication_Language Language { get; set; }
    }

    public enum Confirm_ClientApplication_Language { CS }

    /// <summary>
    /// Unlike the other requests, Poll has no EcrEnvelope and sends only credentials and
    /// application data.
    /// </summary>
    public class Poll
    {
        public Poll_Authorization Authorization { get; set; }
        public Poll_ClientApplication ClientApplication { get; set; }
    }

    public class Poll_Authorization : Authorization { }

    public class Poll_ClientApplication : ClientApplication
    {
        public Poll_ClientApplication_Language Language { get; set; }
    }

    public enum Poll_ClientApplication_Language { CS }

    /// <summary>
    /// One shape serves all four operations, so which members are filled depends on the call. Any
    /// reference member the reply omits stays null after deserialization.
    /// </summary>
    public class Response
    {
        public bool OperationSuccessfull { get; set; }
        public Response_Error Error { get; set; }
        public Response_Message[] Messages { get; set; }
        public Response_PollInfo PollInfo { get; set; }
        public XmlElement EcrEnvelope { get; set; }
        /// <summary>
        /// EcrObalka is a second raw XML element alongside EcrEnvelope, and both are left to the
        /// caller to read.
        /// </summary>
        public XmlElement EcrObalka { get; set; }
    }

    public class Response_Error
    {
        public int Code { get; set; }
        public string Description { get; set; }
    }

    /// <summary>One message waiting in the mailbox.</summary>
    public class Response_Message
    {
        /// <summary>
        /// All identifiers stay strings, so GUID is neither parsed nor checked here.
        /// </summary>
        public string GUID { get; set; }
        public string Domain { get; set; }
        public string Type { get; set; }
        public string MainID { get; set; }
        public string SecondaryID { get; set; }
        public string Status { get; set; }
    }

    public class Response_PollInfo
    {
        /// <summary>Seconds before the next poll is allowed.</summary>
        public int NextPollIn { get; set; }
        public Response_Unavailability[] Unavailability { get; set; }
    }

    /// <summary>
    /// An announced outage. From and Until are "yyyyMMdd HHmmss"; Type is 0 for a partial and 1
    /// for a full outage.
    /// </summary>
    public class Response_Unavailability
    {
        public string Description { get; set; }
        /// <summary>
        /// These stay strings, so the caller must parse them with the stated format before
        /// comparing times.
        /// </summary>
        public string From { get; set; }
        public string Until { get; set; }
        public int Type { get; set; }
    }
}
