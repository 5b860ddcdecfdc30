/*
 * Accepts TCP clients on an OS-assigned port and reads length-prefixed JSON requests from each
 * client on its own long-running task. Start publishes the port through DynamicPortResolver and
 * then blocks in the accept loop until Stop sets serviceShutdown and clears the listener. A
 * connection that sends subscribe or --monitor stays open and is registered with the matching
 * Broadcaster. Any other request is forwarded to subscriptionBroadcaster and its connection is
 * closed. Every parsed request is also passed to monitorBroadcaster, and on disconnect a
 * subscribed client is removed from both broadcasters.
 */
using NormeZo;
using NormeZo.DataContract;
using NormeZo.Logging;
using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SymeNex
{
    public class JalrotraMessageBroker
    {
        private Broadcaster subscriptionBroadcaster;
        private MonitorBroadcaster monitorBroadcaster;
        /// <summary>
        /// Manual-reset event checked without waiting at the top of each accept iteration; Stop
        /// sets it.
        /// </summary>
        private ManualResetEvent serviceShutdown = new ManualResetEvent(false);

        private TcpListener listener;
        /// <summary>
        /// Read and write timeout in milliseconds used until a client subscribes or starts
        /// monitoring.
        /// </summary>
        private const int DefaultConnectingTimeout = 5000;
        /// <summary>
        /// Read timeout in milliseconds applied once a client subscribes or starts monitoring,
        /// giving an idle connection longer to wait for its next message.
        /// </summary>
        private const int DefaultHearbeatTimeout = 20000;

        /// <summary>
        /// Passed to AuthenticateAsServerAsync when a connection uses SSL.
        /// </summary>
        static X509Certificate serverCertificate;

        public JalrotraMessageBroker()
        {
            subscriptionBroadcaster = new Broadcaster();
            monitorBroadcaster = new MonitorBroadcaster();
            DynamicPortResolver = new DefaultPortResolver();
        }


        public IPortSetter DynamicPortResolver { get; set; }

        public void Start(string certificate, IPAddress address)
        {
            // A second Start while a listener exists returns at once.
            if (listener == null)
            {
                try
                {

                    bool enableSsl = false;

                    // Port 0 asks the OS for a free port. The real number is read back from
                    // LocalEndpoint after Start, e.g. 0 becomes an ephemeral port such as 50123,
                    // and is written to DynamicPortResolver.Port so clients can find it.
                    listener = new TcpListener(address, 0);
                    listener.Start();   //Starts Listening ....
                    IPEndPoint localEP = listener.LocalEndpoint as IPEndPoint;
                    if (DynamicPortResolver != null)
                    {
                        DynamicPortResolver.Port = localEP.Port;
                    }
                    // This call does not return until Stop sets serviceShutdown or nulls the
                    // listener, which is why the wrapper runs it on a background task.
                    while (listener != null && !serviceShutdown.WaitOne(0))
                    {
                        DebugLogger.Instance.WriteLine("Waiting for client...", "Start");

                        try
                        {

                            // Result blocks until a client connects. When Stop stops the listener,
                            // the pending accept faults, the exception is logged below, and the
                            // loop condition then ends the loop.
                            var clientTask = listener.AcceptTcpClientAsync();
                            if (clientTask.Result != null)
                            {
                                // Each client runs on its own long-running task, so a slow client
                                // does not hold up the next accept.
                                var task = new Task(() => { ProcessClient(clientTask.Result, enableSsl); }, TaskCreationOptions.LongRunning);

                                task.Start(TaskScheduler.Default);

                                //Wait for the next one...
                            }
                        }
                        catch (Exception ex)
                        {
                            DebugLogger.Instance.WriteLine(ex, "Start.Listening");
                        }
                    }
                }
                catch (Exception ex)
                {
                    DebugLogger.Instance.WriteLine(ex, "Start");
                }
            }
        }

        private void ShutdownSubscriptions()
        {
            // Sends directly through BroadcastMessage rather than the queue, because Stop has
            // already stopped both workers.
            subscriptionBroadcaster.BroadcastMessage(new ShutdownRequest((string)null));
            monitorBroadcaster.BroadcastMessage(new ShutdownRequest((string)null));
        }

        public void Stop()
        {
            // The flag is set before the listener stops so the accept loop exits instead of
            // waiting for another client. The shutdown notice to connected clients goes out last.
            serviceShutdown.Set();
            subscriptionBroadcaster.Stop();
            monitorBroadcaster.Stop();
            if (listener != null)
            {
                listener.Stop();
                listener = null;
            }
            ShutdownSubscriptions();
        }

        private void ProcessClient(TcpClient tcpClient, bool enableSSL = false)
        {
            DebugLogger.Instance.WriteLine("Client connected.  Waiting for data.", (string)null);

            // A client has connected. Create the 
            // SslStream using the client's network stream.
            bool isSubscribed = false;
            // The wrapper is created before the try block so the finally block can always close
            // it.
            SslTcpClient client = new SslTcpClient(tcpClient);
            if (enableSSL)
            {
                client.SslStream = new SslStream(tcpClient.GetStream(), false);
            }
            try
            {
                string action;
                // Authenticate the server but don't require the client to authenticate.
                if (client.IsSSLEnabled)
                {
                    SslStream sslStream = client.SslStream;
                    // No client certificate is required, TLS is the only protocol offered, and
                    // revocation is checked. Wait blocks until the handshake ends and wraps any
                    // failure in an AggregateException, which is why the catch below looks at
                    // InnerException.
                    sslStream.AuthenticateAsServerAsync(serverCertificate, false, SslProtocols.Tls, true).Wait();
                    // Display the properties and settings for the authenticated stream.
                    DisplaySecurityLevel(sslStream);
                    DisplaySecurityServices(sslStream);
                    DisplayCertificateInformation(sslStream);
                    DisplayStreamProperties(sslStream);
                    sslStream.ReadTimeout = DefaultConnectingTimeout;
                    sslStream.WriteTimeout = DefaultConnectingTimeout;
                }
                else
                {
                    // Short timeouts apply until the client subscribes or starts monitoring.
                    client.TcpClient.ReceiveTimeout = DefaultConnectingTimeout;
                    client.TcpClient.SendTimeout = DefaultConnectingTimeout;
                }

                //Read and Respond in a Loop
                action = string.Empty;
                // action starts as empty, not null, so the loop runs. A case sets it to null to
                // end the connection, while heartbeat leaves it unchanged.
                while (action != null)
                {
                    byte[] dataHeaders = new byte[4];

                    int totalRead = 0;
                    int failTimeouts = 0;
                    int read = 0;
                    do
                    {
                        //Need to validate the number of bytes read
                        read = client.Read(dataHeaders, totalRead, 4 - totalRead);
                        totalRead = totalRead + read;
                        if (read == 0)
                        {
                            failTimeouts++;
                        }
                        else
                        {
                            failTimeouts = 0;
                        }
                        if (failTimeouts == 300)
                        {
                            throw new InvalidOperationException("Read Socket [Header] 300 times with no results");
                        }
                    }
                    while (totalRead < 4);
                    // The length is read in the machine's byte order, matching
                    // BitConverter.GetBytes in Broadcaster.BroadcastMessage.
                    int byteCount = BitConverter.ToInt32(dataHeaders, 0);
                    // Accepted sizes are 1 to 4,999,999 bytes. A zero, negative or larger length
                    // closes the connection without reading a payload.
                    if (byteCount > 0 && byteCount < 5000000)
                    {
                        totalRead = 0;
                        failTimeouts = 0;
                        byte[] messageData = new byte[byteCount];
                        do
                        {
                            //Need to validate the number of bytes read
                            read = client.Read(messageData, totalRead, messageData.Length - totalRead);
                            totalRead = totalRead + read;
                            if (read == 0)
                            {
                                failTimeouts++;
                            }
                            else
                            {
                                failTimeouts = 0;
                            }
                            if (failTimeouts == 300)
                            {
                                throw new InvalidOperationException("Read Socket [Payload] 300 times with no results");
                            }
                        }
                        while (totalRead < byteCount);
                        string requestString = Encoding.UTF8.GetString(messageData);
                        // Deserialization errors reach the outer catch and end the connection.
                        Request request = JsonConvert.DeserializeObject<Request>(requestString);
                        if (request != null && !string.IsNullOrWhiteSpace(request.Command))
                        {
                            //Do not send these to the broadcaster....
                            switch (request.Command.ToLowerInvariant())
                            {
                                case "subscribe":
                                    // Registering the client also starts the broadcaster's worker
                                    // if none is running.
                                    subscriptionBroadcaster.Add(client);
                                    action = "subscribe";
                                    isSubscribed = true;
                                    if (client.IsSSLEnabled) client.SslStream.ReadTimeout = DefaultHearbeatTimeout;
                                    else client.TcpClient.ReceiveTimeout = DefaultHearbeatTimeout;
                                    // SubscriberID is the client's hash code, the same key used
                                    // later to remove the client.
                                    monitorBroadcaster.AddSubscriberInfo(new SubscriberInfo { Sender = request.Sender, SubscriberID = client.GetHashCode() });
                                    break;
                                case "--monitor":
                                    monitorBroadcaster.Add(client);
                                    action = "--monitor";
                                    isSubscribed = true;
                                    if (client.IsSSLEnabled) client.SslStream.ReadTimeout = DefaultHearbeatTimeout;
                                    else client.TcpClient.ReceiveTimeout = DefaultHearbeatTimeout;
                                    // Pushes the current subscriber list straight to every
                                    // monitor, including the one just added.
                                    monitorBroadcaster.InitializeMonitor();
                                    break;
                                case "unsubscribe":
                                case "shutdown":
                                    subscriptionBroadcaster.Remove(client);
                                    monitorBroadcaster.RemoveSubscriberInfo(client.GetHashCode());
                                    action = null;
                                    break;
                                case "heartbeat":
                                    //Ignore for now.
                                    break;
                                default:
                                    // The request is forwarded only if its API key is valid and at
                                    // least one subscriber is connected; otherwise it is dropped
                                    // with a console note.
                                    if (!subscriptionBroadcaster.AddRequest(request))
                                    {
                                        Console.WriteLine("No Subscribers: " + request.DebugInfo);
                                    }
                                    action = null;
                                    break;
                            }

                            // Runs for every accepted command, including subscribe and heartbeat.
                            // A time-stamped copy is queued only if a monitor is connected.
                            monitorBroadcaster.AddRequest(request);
                            DebugLogger.Instance.WriteLine(request.DebugInfo, (string)null);
                        }
                        else
                        {
                            DebugLogger.Instance.WriteLine("Undefined Request: " + requestString, (string)null);
                        }
                    }
                    else
                    {
                        //close connection
                        action = null; //This stops the whole process, and stops looping forever crashing and burning.
                        DebugLogger.Instance.WriteLine($"Payload Size out of range: {byteCount}", (string)null);
                    }
                }

                DebugLogger.Instance.WriteLine("Closing connection.", (string)null);
            }
            catch (SocketException ex)
            {
                DebugLogger.Instance.WriteLine(ex, null);
            }
            catch (Exception e)
            {
                // The handshake failure arrives wrapped by Wait, so the AuthenticationException
                // sits one level down.
                if (e.InnerException is AuthenticationException)
                {
                    var aex = e.InnerException;
                    DebugLogger.Instance.WriteLine("Exception: {0}", (object)aex.Message);
                    if (aex.InnerException != null)
                        DebugLogger.Instance.WriteLine("Inner exception: {0}", (object)aex.InnerException.Message);
                    DebugLogger.Instance.WriteLine("Authentication failed - closing the connection.", (string)null);
                }
                else
                {
                    DebugLogger.Instance.WriteLine(e, null);
                }
            }
            finally
            {
                // Only clients that subscribed or began monitoring are removed. Removing by hash
                // code does nothing in a broadcaster the client never joined.
                if (isSubscribed)
                {
                    subscriptionBroadcaster.Remove(client.GetHashCode());
                    monitorBroadcaster.Remove(client.GetHashCode());
                    monitorBroadcaster.RemoveSubscriberInfo(client.GetHashCode());
                }
                if (client != null)
                {
                    // The connection is closed here whatever ended the loop, including exceptions.
                    client.Close();
                    client.Dispose();
                    client = null;
                }
            }
        }

        /// <summary>
        /// Logs the negotiated cipher, hash, key exchange and protocol of an authenticated
        /// SslStream.
        /// </summary>
        private void DisplaySecurityLevel(SslStream stream)
        {
            DebugLogger.Instance.WriteLine("Cipher: {0} strength {1}", stream.CipherAlgorithm, stream.CipherStrength);
            DebugLogger.Instance.WriteLine("Hash: {0} strength {1}", stream.HashAlgorithm, stream.HashStrength);
            DebugLogger.Instance.WriteLine("Key exchange: {0} strength {1}", stream.KeyExchangeAlgorithm, stream.KeyExchangeStrength);
            DebugLogger.Instance.WriteLine("Protocol: {0}", stream.SslProtocol);
        }
        /// <summary>
        /// Logs whether the stream is authenticated, acting as server, signed and encrypted.
        /// </summary>
        private void DisplaySecurityServices(SslStream stream)
        {
            DebugLogger.Instance.WriteLine("Is authenticated: {0} as server? {1}", stream.IsAuthenticated, stream.IsServer);
            DebugLogger.Instance.WriteLine("IsSigned: {0}", stream.IsSigned);
            DebugLogger.Instance.WriteLine("Is Encrypted: {0}", stream.IsEncrypted);
        }
        /// <summary>
        /// Logs whether the stream can read, write and time out.
        /// </summary>
        private void DisplayStreamProperties(SslStream stream)
        {
            DebugLogger.Instance.WriteLine("Can read: {0}, write {1}", stream.CanRead, stream.CanWrite);
            DebugLogger.Instance.WriteLine("Can timeout: {0}", stream.CanTimeout);
        }
        /// <summary>
        /// Logs whether revocation was checked, plus the subject and validity dates of both
        /// certificates, noting when either one is absent.
        /// </summary>
        private void DisplayCertificateInformation(SslStream stream)
        {
            DebugLogger.Instance.WriteLine("Certificate revocation list checked: {0}", stream.CheckCertRevocationStatus);

            X509Certificate localCertificate = stream.LocalCertificate;
            if (stream.LocalCertificate != null)
            {
                DebugLogger.Instance.WriteLine("Local cert was issued to {0} and is valid from {1} until {2}.",
                    localCertificate.Subject,
                    localCertificate.GetEffectiveDateString(),
                    localCertificate.GetExpirationDateString());
            }
            else
            {
                DebugLogger.Instance.WriteLine("Local certificate is null.", (string)null);
            }
            // Display the properties of the client's certificate.
            X509Certificate remoteCertificate = stream.RemoteCertificate;
            if (stream.RemoteCertificate != null)
            {
                DebugLogger.Instance.WriteLine("Remote cert was issued to {0} and is valid from {1} until {2}.",
                    remoteCertificate.Subject,
                    remoteCertificate.GetEffectiveDateString(),
                    remoteCertificate.GetExpirationDateString());
            }
            else
            {
                DebugLogger.Instance.WriteLine("Remote certificate is null.", (string)null);
            }
        }
    }
}
