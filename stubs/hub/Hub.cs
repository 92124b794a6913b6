// Stand-in for the customs hub: hosts the trida_2_3 contract that client_a's web service client
// calls, and does the hub's work with mailboxes kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using System.Xml;
using trida_2_3;

namespace hub
{
    /// <summary>A message waiting in a mailbox, with the envelope it was sent in.</summary>
    class Zprava
    {
        public Response_Message Udaje;
        public string Obalka;
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    class Hub : ICominHub
    {
        const string NsObalka3 = "http://www.cs.mfcr.cz/schemas/EcrEnvelope/V_3.0";

        private readonly Dictionary<string, string> ucty;
        private readonly Dictionary<string, List<Zprava>> schranky = new Dictionary<string, List<Zprava>>();
        private readonly int nextPollIn;
        private readonly Response_Unavailability[] nedostupnost;

        public Hub(Dictionary<string, string> ucty, int nextPollIn, Response_Unavailability nedostupnost)
        {
            this.ucty = ucty;
            this.nextPollIn = nextPollIn;
            this.nedostupnost = nedostupnost == null ? null : new[] { nedostupnost };
        }

        static Response Chyba(int kod, string popis)
        {
            return new Response { OperationSuccessfull = false, Error = new Response_Error { Code = kod, Description = popis } };
        }

        /// <summary>The caller's mailbox, or null when the permit and password don't match an account.</summary>
        private List<Zprava> Schranka(Authorization a)
        {
            string heslo;
            if (a == null || a.CommunicationID == null || !ucty.TryGetValue(a.CommunicationID, out heslo) || heslo != a.Password)
                return null;
            if (!schranky.ContainsKey(a.CommunicationID))
                schranky[a.CommunicationID] = new List<Zprava>();
            return schranky[a.CommunicationID];
        }

        static string Atribut(XmlElement obalka, string element, string atribut)
        {
            XmlElement e = obalka.GetElementsByTagName(element, NsObalka3).OfType<XmlElement>().FirstOrDefault();
            return e == null || !e.HasAttribute(atribut) ? null : e.GetAttribute(atribut);
        }

        /// <summary>
        /// The request message (ADM001 or ADM002) from the envelope's Data, when its enveloped
        /// signature checks against the certificate in its KeyInfo; otherwise null.
        /// </summary>
        static XmlDocument PodepsanyPozadavek(XmlElement obalka, string typ)
        {
            XmlElement zprava = obalka == null ? null : obalka.GetElementsByTagName(typ, "").OfType<XmlElement>().FirstOrDefault();
            if (zprava == null)
                return null;
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.AppendChild(doc.ImportNode(zprava, true));
            XmlElement podpis = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).OfType<XmlElement>().FirstOrDefault();
            if (podpis == null)
                return null;
            SignedXml signedXml = new SignedXml(doc);
            signedXml.LoadXml(podpis);
            try
            {
                return signedXml.CheckSignature() ? doc : null;
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        /// <summary>Uppercase hex SHA-256 of the C14N form of an envelope, as the client computes it.</summary>
        static string Hash(string obalka)
        {
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(obalka);
            XmlDsigC14NTransform c14n = new XmlDsigC14NTransform();
            c14n.LoadInput(doc);
            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash((Stream)c14n.GetOutput(typeof(Stream)))).Replace("-", "");
        }

        public Response ProcessSend(Send Send)
        {
            List<Zprava> schranka = Schranka(Send.Authorization);
            if (schranka == null)
                return Chyba(1, "Neplatné komunikační povolení nebo heslo.");
            XmlElement obalka = Send.EcrEnvelope;
            if (obalka == null || obalka.LocalName != "EcrEnvelope" || obalka.NamespaceURI != NsObalka3)
                return Chyba(2, "Zpráva není v obálce verze 3.");
            if (Atribut(obalka, "Participant", "Identification") != Send.Authorization.CommunicationID)
                return Chyba(3, "Identifikace účastníka obálky se neshoduje s komunikačním povolením.");
            Response_Message udaje = new Response_Message
            {
                GUID = Guid.NewGuid().ToString(),
                Domain = Atribut(obalka, "Header", "Domain"),
                Type = Atribut(obalka, "MessageMetadata", "Type"),
                MainID = Atribut(obalka, "MessageMetadata", "PrimaryID"),
                SecondaryID = Atribut(obalka, "MessageMetadata", "SecondaryID"),
                Status = "Waiting",
            };
            schranka.Add(new Zprava { Udaje = udaje, Obalka = obalka.OuterXml });
            Console.WriteLine("ProcessSend " + Send.Authorization.CommunicationID + " " + udaje.GUID);
            return new Response { OperationSuccessfull = true };
        }

        public Response ProcessPoll(Poll Poll)
        {
            List<Zprava> schranka = Schranka(Poll.Authorization);
            if (schranka == null)
                return Chyba(1, "Neplatné komunikační povolení nebo heslo.");
            return new Response
            {
                OperationSuccessfull = true,
                Messages = schranka.Select(z => z.Udaje).ToArray(),
                PollInfo = new Response_PollInfo { NextPollIn = nextPollIn, Unavailability = nedostupnost },
            };
        }

        /// <summary>The waiting message that a signed request of the given type names, or the error to answer.</summary>
        private Zprava Najdi(List<Zprava> schranka, XmlElement obalka, string typ, out Response chyba, out XmlDocument pozadavek)
        {
            chyba = null;
            pozadavek = PodepsanyPozadavek(obalka, typ);
            if (pozadavek == null)
            {
                chyba = Chyba(4, "Požadavek " + typ + " chybí nebo nemá platný podpis.");
                return null;
            }
            string guid = pozadavek.SelectSingleNode("/" + typ + "/Message/GUID")?.InnerText;
            Zprava zprava = schranka.FirstOrDefault(z => z.Udaje.GUID == guid);
            if (zprava == null)
                chyba = Chyba(5, "Zpráva " + guid + " není ve schránce.");
            return zprava;
        }

        public Response ProcessGet(Get Get)
        {
            List<Zprava> schranka = Schranka(Get.Authorization);
            if (schranka == null)
                return Chyba(1, "Neplatné komunikační povolení nebo heslo.");
            Response chyba;
            XmlDocument pozadavek;
            Zprava zprava = Najdi(schranka, Get.EcrEnvelope, "ADM001", out chyba, out pozadavek);
            if (zprava == null)
                return chyba;
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(zprava.Obalka);
            Console.WriteLine("ProcessGet " + Get.Authorization.CommunicationID + " " + zprava.Udaje.GUID);
            if (doc.DocumentElement.LocalName == "EcrObalka")
                return new Response { OperationSuccessfull = true, EcrObalka = doc.DocumentElement };
            return new Response { OperationSuccessfull = true, EcrEnvelope = doc.DocumentElement };
        }

        public Response ProcessConfirm(Confirm Confirm)
        {
            List<Zprava> schranka = Schranka(Confirm.Authorization);
            if (schranka == null)
                return Chyba(1, "Neplatné komunikační povolení nebo heslo.");
            Response chyba;
            XmlDocument pozadavek;
            Zprava zprava = Najdi(schranka, Confirm.EcrEnvelope, "ADM002", out chyba, out pozadavek);
            if (zprava == null)
                return chyba;
            if (pozadavek.SelectSingleNode("/ADM002/Message/HashValue")?.InnerText != Hash(zprava.Obalka))
                return Chyba(6, "HashValue neodpovídá vydané zprávě " + zprava.Udaje.GUID + ".");
            schranka.Remove(zprava);
            Console.WriteLine("ProcessConfirm " + Confirm.Authorization.CommunicationID + " " + zprava.Udaje.GUID);
            return new Response { OperationSuccessfull = true };
        }
    }

    /// <summary>Answers every call with "Connection: close" (see the binding in Main).</summary>
    class BezKeepAlive : IEndpointBehavior, IDispatchMessageInspector
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection parameters) { }
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime runtime) { }
        public void Validate(ServiceEndpoint endpoint) { }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher dispatcher)
        {
            dispatcher.DispatchRuntime.MessageInspectors.Add(this);
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext context) { return null; }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            HttpResponseMessageProperty http = new HttpResponseMessageProperty();
            http.Headers["Connection"] = "close";
            reply.Properties[HttpResponseMessageProperty.Name] = http;
        }
    }

    static class Program
    {
        /// <summary>
        /// hub.exe PORT ACCOUNTS [NEXTPOLLIN [FROM UNTIL TYPE DESCRIPTION]]
        /// ACCOUNTS: one "CommunicationID Password" a line. FROM and UNTIL: "yyyyMMdd HHmmss".
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length != 2 && args.Length != 3 && args.Length != 7)
            {
                Console.Error.WriteLine("použití: hub.exe PORT ÚČTY [NEXTPOLLIN [OD DO TYP POPIS]]");
                return 2;
            }
            Dictionary<string, string> ucty = File.ReadAllLines(args[1])
                .Select(r => r.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(r => r.Length == 2)
                .ToDictionary(r => r[0], r => r[1]);
            int nextPollIn = args.Length > 2 ? int.Parse(args[2]) : 60;
            Response_Unavailability nedostupnost = args.Length == 7
                ? new Response_Unavailability { From = args[3], Until = args[4], Type = int.Parse(args[5]), Description = args[6] }
                : null;

            string adresa = "https://127.0.0.1:" + args[0] + "/COMINTest/Proxy.svc";
            ServiceHost host = new ServiceHost(new Hub(ucty, nextPollIn, nedostupnost), new Uri(adresa));
            // basicHttpBinding with Transport security, as the client's. Keep-alive is off and every
            // answer says "Connection: close" (both are needed for Mono to send it): a request on a
            // kept-alive TLS connection to Mono's listener now and then got no answer.
            CustomBinding binding = new CustomBinding(new TextMessageEncodingBindingElement(MessageVersion.Soap11, System.Text.Encoding.UTF8),
                new HttpsTransportBindingElement { KeepAliveEnabled = false, MaxReceivedMessageSize = 64 * 1024 * 1024 });
            host.AddServiceEndpoint(typeof(ICominHub), binding, "").EndpointBehaviors.Add(new BezKeepAlive());
            host.Open();
            Console.WriteLine("Hub naslouchá na " + adresa);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
