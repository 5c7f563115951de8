/*
 * Runs as a Windows service that turns DISPLAY XML into one small XML file per display under
 * copy_path, and can push those files to a cloud web API. OnStart loads settings from data.xml
 * beside the executable into static fields, then starts MainLoop on a background task. Depending
 * on use_post, that loop either polls Base_Path every five seconds or serves POST requests on a
 * localhost HttpListener. Both paths hand each DISPLAY element to ProcessDisplayElement, which
 * compares it with the stored file and rewrites that file only when ticket, label or size changed.
 * After a rewrite, when must_send_to_cloud is set, the XML files in copy_path are uploaded through
 * a login call followed by a generic command call. OnStop cancels the token and waits for the loop
 * to end.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace RENVENO
{
    /// <summary>
    /// The settings are static and assigned only in Load_Xml_Datas, so they keep the values read at
    /// the last start. The token source and task belong to one start and stop cycle.
    /// </summary>
    public class Service1 : ServiceBase
    {
        private CancellationTokenSource _cancellationTokenSource;
        private Task _mainTask;

        /// <summary>
        /// Folder name placed inside the remote destination path built in Prepare_To_Send_To_Cloud.
        /// </summary>
        private static string Folder_On_Server;
        /// <summary>
        /// Folder scanned for *.xml input when use_post is false; null when data.xml is absent.
        /// </summary>
        private static string Base_Path;
        /// <summary>
        /// Chooses listener mode when true and folder polling when false.
        /// </summary>
        private static bool use_post;
        /// <summary>
        /// Text is appended to this value directly, so it must end with its trailing slash.
        /// </summary>
        private static string cloud_URL;
        /// <summary>
        /// User and password sent in the login call of sendCommandToWebaccess.
        /// </summary>
        private static string user_xml;
        private static string password_xml;
        /// <summary>
        /// Port used in the localhost listener prefix.
        /// </summary>
        private static int port_used;
        /// <summary>
        /// Folder holding the DISPLAY_&lt;id&gt;.xml files, which is also the folder the upload
        /// reads from.
        /// </summary>
        private static string copy_path;
        private static bool must_send_to_cloud;

        private IContainer components = null;

        public Service1()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            EventLog.WriteEntry("Service is starting...");

            // Settings must be loaded before the loop starts, because MainLoop reads use_post,
            // Base_Path and port_used at once. A missing or non-numeric port makes int.Parse throw
            // here, so the start fails.
            Load_Xml_Datas();
            _cancellationTokenSource = new CancellationTokenSource();
            var token = _cancellationTokenSource.Token;
            // OnStart returns without waiting for the loop; the same token both cancels the loop
            // and is observed by Task.Run.
            _mainTask = Task.Run(() => MainLoop(token), token);
        }

        protected override void OnStop()
        {
            EventLog.WriteEntry("Service is stopping...");

            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
                // Blocks until MainLoop has returned, so a file write or request in progress
                // finishes before OnStop returns.
                _mainTask?.Wait();
            }
        }

        /// <summary>
        /// Each outer pass picks a mode from use_post. Because use_post is set only at start, the
        /// service stays in one mode until cancellation, or until a failed listener start ends the
        /// loop.
        /// </summary>
        private async Task MainLoop(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                if (!use_post)
                {
                    // This entry is written again on every five-second pass.
                    EventLog.WriteEntry("HTTP listener is disabled. Running ProcessAndSendFiles every 5 seconds...");

                    // A failed poll is logged and the next one runs after the delay.
                    try
                    {
                        // With no data.xml, Base_Path is null, so each pass throws here and the
                        // error is logged below.
                        await ProcessAndSendFiles();
                    }
                    catch (Exception ex)
                    {
                        EventLog.WriteEntry("Error ProcessAndSendFiles: " + ex.Message, EventLogEntryType.Error);
                    }
                    // Cancellation during the delay ends it early, and the loop then exits.
                    try
                    {
                        await Task.Delay(5000, cancellationToken);
                    }
                    catch (TaskCanceledException)
                    {
                    }
                }
                else
                {
                    EventLog.WriteEntry("HTTP listener is enabled. Listening for connections... on port : " + port_used);

                    // Only requests addressed to localhost on the configured port match this
                    // prefix.
                    HttpListener listener = new HttpListener();
                    listener.Prefixes.Add("http://localhost:" + port_used + "/");
                    try
                    {
                        listener.Start();
                    }
                    catch (Exception ex)
                    {
                        // Without the listener nothing is served, so the failure is logged and the
                        // loop ends.
                        EventLog.WriteEntry("Error starting HTTP listener: " + ex.Message, EventLogEntryType.Error);
                        return;
                    }
                    // GetContextAsync does not watch the token, so cancellation stops the listener,
                    // which ends a pending GetContextAsync.
                    cancellationToken.Register(listener.Stop);

                    // Both conditions are checked before each wait, so the loop ends once the
                    // token is cancelled.
                    while (!cancellationToken.IsCancellationRequested && use_post)
                    {
                        try
                        {
                            HttpListenerContext context = await listener.GetContextAsync();
                            HttpListenerRequest request = context.Request;
                            HttpListenerResponse response = context.Response;

                            EventLog.WriteEntry("Request received: " + request.Url.AbsolutePath);

                            // Requests are handled one at a time: the next GetContextAsync starts
                            // only after Basic has finished the current one.
                            await Basic(request, response);
                        }
                        catch (Exception) when (cancellationToken.IsCancellationRequested)
                        {
                            // The listener was stopped by the cancellation, which is no error.
                        }
                        catch (Exception ex)
                        {
                            EventLog.WriteEntry("Error MainLoop: " + ex.Message, EventLogEntryType.Error);
                        }
                    }

                    // Stops the listener on the way out, after which the outer loop sees the
                    // cancellation and ends.
                    listener.Stop();
                }
            }
        }
        
        /// <summary>
        /// Reads one POST body as XML, passes its DISPLAY element on to ProcessDisplayElement, and
        /// answers with a short text message.
        /// </summary>
        private async Task Basic(HttpListenerRequest request, HttpListenerResponse response)
        {
            // The content type must match this exact string; other methods or types get an empty
            // 400 answer.
            if (request.HttpMethod == "POST"  && request.ContentType == "application/xml; charset=UTF8")
            {
                // Disposing this reader also closes the request input stream.
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    string xmlContent = await reader.ReadToEndAsync();

                    EventLog.WriteEntry("Received raw data: " + xmlContent);

                    try
                    {
                        XDocument xmlDoc = XDocument.Parse(xmlContent);
                        // XDocument.Elements yields only the root element, and only when it is
                        // named DISPLAY, so this sequence holds zero or one element.
                        var displayElements = xmlDoc.Elements("DISPLAY");

                        foreach (XElement displayElement in displayElements)
                        {
                            try
                            {
                                // An error on the element is logged, and the client still gets the
                                // success message.
                                await ProcessDisplayElement(displayElement);
                            }
                            catch (Exception ex)
                            {
                                EventLog.WriteEntry("Error processing DISPLAY element: " + ex.Message, EventLogEntryType.Error);
                            }
                        }

                        // Example: a body whose root is DISPLAY gives "Number of DISPLAY elements:
                        // 1"; any other root gives 0, and nothing is processed.
                        string responseString = $"Basic: XML Data received and transformed. Number of DISPLAY elements: {displayElements.Count()}";
                        byte[] buffer = Encoding.UTF8.GetBytes(responseString);
                        response.ContentLength64 = buffer.Length;
                        response.ContentType = "application/json";
                        await response.OutputStream.WriteAsync(buffer, 0, buffer.Length);
                    }
                    catch (Exception ex)
                    {
                        // Reached on malformed XML or a failed write; the body text tells the
                        // client the data was not processed.
                        EventLog.WriteEntry("Error parsing XML: " + ex.Message, EventLogEntryType.Error);
                        string errorResponse = "Error processing the XML data.";
                        byte[] buffer = Encoding.UTF8.GetBytes(errorResponse);
                        response.ContentLength64 = buffer.Length;
                        response.ContentType = "application/json";
                        await response.OutputStream.WriteAsync(buffer, 0, buffer.Length);
                    }
                    finally
                    {
                        // Closing the output stream sends the response and ends the request in
                        // both branches.
                        response.OutputStream.Close();
                    }
                }
            }
            else
            {
                // The body of a rejected request is never read.
                response.StatusCode = (int)HttpStatusCode.BadRequest;
                response.Close();
            }
        }

        private async Task ProcessAndSendFiles()
        {
            // Input files are neither moved nor deleted, so each poll reads them again.
            // ProcessDisplayElement writes only on a change, which keeps unchanged inputs from
            // being rewritten or uploaded again.
            string[] xmlFiles = Directory.GetFiles(Base_Path, "*.xml");
            foreach (string filePath in xmlFiles)
            {
                EventLog.WriteEntry("Processing file: " + filePath);

                // A failure on one file, such as malformed or half-written XML, is logged and the
                // other files are still processed.
                try
                {
                    string xmlContent;
                    using (StreamReader reader = new StreamReader(filePath, Encoding.UTF8))
                    {
                        xmlContent = await reader.ReadToEndAsync();
                    }

                    XDocument xmlDoc = XDocument.Parse(xmlContent);
                    // Element looks only at the root, so a file is used only when its root is
                    // DISPLAY; other files are passed over without a log entry.
                    XElement displayElement = xmlDoc.Element("DISPLAY");

                    if (displayElement != null)
                    {
                        await ProcessDisplayElement(displayElement);
                    }
                }
                catch (Exception ex)
                {
                    EventLog.WriteEntry("Error processing file " + filePath + ": " + ex.Message, EventLogEntryType.Error);
                }
            }
        }

        private async Task ProcessDisplayElement(XElement displayElement)
        {
            string displayId = displayElement.Attribute("id")?.Value;
            // The id becomes part of a file name, so ids containing characters such as path
            // separators are refused. A missing id passes and leads to DISPLAY_.xml.
            if (displayId != null && displayId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                EventLog.WriteEntry("Invalid DISPLAY id: " + displayId, EventLogEntryType.Error);
                return;
            }
            XElement fieldsElement = displayElement.Element("fields");
            XElement windowElement = displayElement.Element("window");

            // If the stored file exists but has no root/item, these defaults stay: hasChanged
            // remains false and nothing is written.
            bool hasChanged = false;
            int structureId = -1;
            int currentId=0;

            // Both fields and window are required; a DISPLAY lacking either one is ignored.
            if (fieldsElement != null && windowElement != null)
            {
                string ticket = fieldsElement.Element("ticket")?.Value;
                string stationLabel = fieldsElement.Element("station-label")?.Value;
                string sizeValue = windowElement.Element("size")?.Value;

                // MAX maps to 1 and NOR to 0; anything else, including a missing size, maps to -1.
                structureId = sizeValue == "MAX" ? 1 : sizeValue == "NOR" ? 0 : -1;

                // Example: with no station-label and id 3, the label is "Guichet 3".
                string targetLocationLabel = !string.IsNullOrEmpty(stationLabel) ? stationLabel : "Guichet " + displayId;

                // One stored file per display id, for example copy_path/DISPLAY_3.xml.
                string existingFilePath =copy_path+"/DISPLAY_"+ displayId + ".xml";
                string existingXmlContent = null;

                if (File.Exists(existingFilePath))
                {
                    using (StreamReader reader = new StreamReader(existingFilePath, Encoding.UTF8))
                    {
                        existingXmlContent = await reader.ReadToEndAsync();
                    }

                    // A stored file that is not valid XML throws here; the caller logs it and the
                    // file stays as it was.
                    XDocument existingXmlDoc = XDocument.Parse(existingXmlContent);
                    XElement existingItem = existingXmlDoc.Element("root")?.Element("item");

                    if (existingItem != null)
                    {
                        // Only the first character of the stored id is kept, which is the prefix
                        // added below. For example, a stored 27 gives 2, and a missing id element
                        // is read as 1.
                        currentId = int.Parse((existingItem.Element("id")?.Value ?? "1").Substring(0, 1));
                        string existingTicket = existingItem.Element("ticket_number")?.Value;
                        string existingTargetLocationLabel = existingItem.Element("targetLocationLabel")?.Value;
                        string existingStructureID = existingItem.Element("structureId")?.Value;

                        // A change is any difference in ticket, counter label or size; structureId
                        // is compared as text, so a stored "-1" matches an unknown size, and a
                        // missing ticket is read back as an empty one.
                        hasChanged = existingTicket != (ticket ?? "") || existingTargetLocationLabel != targetLocationLabel || existingStructureID != structureId.ToString();
                    }
                }
                else
                {
                    // A first write starts from 1, so the toggle below gives prefix 2.
                    currentId = 1;
                    hasChanged = true;
                }

                if (hasChanged)
                {
                    // The prefix alternates so that every change writes an id different from the
                    // stored one. Example: a stored 15 with a new ticket gives 25, and the next
                    // change gives 15 again. A prefix other than 1 becomes 1.
                    currentId = currentId == 1 ? 2 : 1;
                    string finalId = currentId.ToString() + displayId;

                    // A null ticket or station label gives an empty element, which reads back as
                    // an empty string on the next comparison. number_of_call is always 1, and the
                    // targetColor children are written empty.
                    XDocument newXmlDoc = new XDocument(
                        new XElement("root",
                            new XElement("item",
                                new XElement("id", finalId),
                                new XElement("targetLocationLabel", targetLocationLabel),
                                new XElement("ticket_number", ticket),
                                new XElement("number_of_call", "1"),
                                new XElement("structureId", structureId),
                                new XElement("stationlabel", stationLabel),
                                new XElement("targetColor",
                                    new XElement("gradientTicket1"),
                                    new XElement("gradientTicket2"),
                                    new XElement("gradientRecall1"),
                                    new XElement("gradientRecall2")
                                )
                            )
                        )
                    );

                    // false overwrites the whole file rather than appending to it.
                    using (StreamWriter writer = new StreamWriter(existingFilePath, false, Encoding.UTF8))
                    {
                        await writer.WriteAsync(newXmlDoc.ToString());
                    }

                    EventLog.WriteEntry("Data saved to " + existingFilePath);

                    // Runs only after a successful write, so an unchanged display never triggers
                    // an upload.
                    if (must_send_to_cloud) Prepare_To_Send_To_Cloud(existingFilePath);
                }
            }
        }

        /// <summary>
        /// When data.xml is absent, nothing is set: strings stay null, flags stay false and the
        /// port stays 0.
        /// </summary>
        private void Load_Xml_Datas()
        {
            string fileName = "data.xml";
            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

            if (File.Exists(filePath))
            {
                // Every setting is read from a direct child of the root; a missing element yields
                // null.
                XDocument xmlDoc = XDocument.Load(filePath);
                Folder_On_Server = xmlDoc.Root.Element("folder_on_server")?.Value;
                Base_Path = xmlDoc.Root.Element("base_path")?.Value;

                // Only a value that bool.TryParse reads as true enables this, in any letter case;
                // a missing or unparsable value gives false.
                use_post = bool.TryParse(xmlDoc.Root.Element("use_post_function")?.Value, out var usePost) && usePost;

                cloud_URL = xmlDoc.Root.Element("cloud_url")?.Value;
                user_xml = xmlDoc.Root.Element("user")?.Value;
                password_xml = xmlDoc.Root.Element("password")?.Value;
                // A missing or non-numeric port throws from int.Parse, and OnStart does not catch
                // it.
                port_used = int.Parse(xmlDoc.Root.Element("port")?.Value);
                copy_path = xmlDoc.Root.Element("copy_path")?.Value;

                must_send_to_cloud = bool.TryParse(xmlDoc.Root.Element("must_send_on_cloud")?.Value, out var mustSend) && mustSend;
            }
        }

        private void Prepare_To_Send_To_Cloud(string source)
        {
            EventLog.WriteEntry("Prepare to send to cloud");
            // Each call uploads every XML file in copy_path, so one changed display sends all
            // stored displays again.
            if (Directory.Exists(copy_path))
            {
                EventLog.WriteEntry("Prepare to send to cloud : folder found");
                // Récupère uniquement les fichiers XML dans le dossier
                string[] xmlFiles = Directory.GetFiles(copy_path, "*.xml");
                // Affiche les noms des fichiers XML trouvés
                if (xmlFiles.Any())
                {
                    Console.WriteLine("Liste des fichiers XML dans le dossier:");
                    foreach (string file in xmlFiles)
                    {
                        EventLog.WriteEntry("Prepare to send to cloud Files : " + file);
                        Console.WriteLine("Files : " + file);
                        // The remote destination joins a fixed prefix, Folder_On_Server and the
                        // file name with backslashes. The result text of each upload goes only to
                        // the console.
                        Console.WriteLine(sendXMLFileToBraraLinCloud(cloud_URL, file, @"\token_evtavel_selnozo\"+ Folder_On_Server + @"\" + Path.GetFileName(file)));
                    }
                }
                else
                {
                    EventLog.WriteEntry("Prepare to send to cloud, aucun fichier trouvé dans le dossier ");
                    Console.WriteLine("Aucun fichier XML trouvé dans le dossier.");
                }
            }
            else
            {
                // A missing folder is reported only on the console, with no event log entry.
                Console.WriteLine("Le dossier spécifié n'existe pas: " + copy_path);
            }
        }

        private string sendXMLFileToBraraLinCloud(string cloud, string source, string dest)
        {
            try
            {
                // Returns a text result instead of throwing: the server's command1 on success, or
                // a message naming the failure.
                if(!File.Exists(source)) return "doesn't exist " + source;
                StreamReader loadFile = new StreamReader(source);
                string content = loadFile.ReadToEnd();
                loadFile.Close();
                loadFile.Dispose();
                // The file text is encoded as UTF-8, then Base64, and carried as a data URI in
                // command3. com 100 and var1 2 are fixed values sent with every upload.
                byte[] bytesToEncode = Encoding.UTF8.GetBytes(content);
                string encodedText = Convert.ToBase64String(bytesToEncode);
                // on transforme le fichier en un message tvt qui sera lu par la webapi
                TVTAwesomiumParams tvtParams = new TVTAwesomiumParams();
                tvtParams.com = 100;
                tvtParams.var1 = 2;
                tvtParams.command2 = dest;
                tvtParams.command3 = "data:application/xml;base64," + encodedText;
                // on l'envoie
                string error = "";
                Console.WriteLine("sendXMLFileToBraraLinCloud for " + source + " send to " + cloud);
                // error receives the reason when null comes back.
                TVTAwesomiumParams res = sendCommandToWebaccess(cloud, tvtParams, ref error);
                if (res != null)
                {
                    Console.WriteLine("sendXMLFileToBraraLinCloud answer=" + res);
                    return res.command1;
                }
                else
                {
                    Console.WriteLine("sendXMLFileToBraraLinCloud res1=null error=" + error);
                    return "error sendXMLFileToBraraLinCloud: no answer from " + cloud;
                }
            }
            catch (Exception ex)
            {
                if (ex != null && ex.Message != null)
                {
                    Console.WriteLine("sendXMLFileToBraraLinCloud catch error: " + ex.Message);
                    return "error sendXMLFileToBraraLinCloud: " + ex.Message;
                }
            }
            return "error sendXMLFileToBraraLinCloud: unknown";
        }

        // Send a command to the cloud via webaccess
        public static TVTAwesomiumParams sendCommandToWebaccess(string cloud, TVTAwesomiumParams tvtParams,ref string error)
        {
            try
            {
                // Two calls are made in order: LoginS exchanges the configured user and password
                // for a token, then genericCommand carries tvtParams with that token as a bearer
                // header.
                string webapiUri = cloud + "webaccessapi/api/PreparationApi"; // path
                string login = user_xml;
                string pass = password_xml;
                if (webapiUri == "")
                {
                    error = "cannot find cloud";
                    return null;
                }
                WebRequest request = WebRequest.Create(webapiUri + "/LoginS");
                request.ContentType = "application/json";
                request.Headers[HttpRequestHeader.AcceptEncoding] = "UTF-8";
                request.Headers[HttpRequestHeader.ContentEncoding] = "UTF-8";
                request.Headers["x-li-format"] = "json";
                request.Method = "POST";
                // The login body reuses the command1 and command2 names for the user and the
                // password.
                string requestJson = JsonConvert.SerializeObject(new { command1 = login, command2 = pass });
                using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
                {
                    writer.Write(requestJson); // mandatory
                    writer.Flush();
                    writer.Close();
                    writer.Dispose();
                }
                // For an error status, GetResponse throws a WebException, which is handled in the
                // catch below.
                WebResponse response = request.GetResponse();
                Stream responseStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream, Encoding.UTF8);
                string resString = reader.ReadToEnd();
                reader.Close();
                // The login answer must be JSON with a Token property; Json.NET matches the name
                // without regard to case.
                webApiToken result = JsonConvert.DeserializeObject<webApiToken>(resString);
                if (result != null)
                {
                    string webapiToken = result.Token;
                    request = WebRequest.Create(webapiUri + "/genericCommand");
                    request.ContentType = "application/json";
                    request.Headers[HttpRequestHeader.AcceptEncoding] = "UTF-8";
                    request.Headers[HttpRequestHeader.ContentEncoding] = "UTF-8";
                    request.Headers["x-li-format"] = "json";
                    request.Headers["Authorization"] = "Bearer " + webapiToken;
                    request.Method = "POST";
                    // Every public field of tvtParams is serialized, including the ones this
                    // upload leaves at their defaults.
                    requestJson = JsonConvert.SerializeObject(tvtParams);
                    using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
                    {
                        writer.Write(requestJson); // mandatory
                        writer.Flush();
                        writer.Close();
                        writer.Dispose();
                    }
                    response = request.GetResponse();
                    responseStream = response.GetResponseStream();
                    reader = new StreamReader(responseStream, Encoding.UTF8);
                    string resultJson = reader.ReadToEnd();
                    reader.Close();
                    if (resultJson != null)
                    {
                        // Double quotes around the body are stripped before it is parsed as
                        // TVTAwesomiumParams.
                        resultJson = resultJson.Trim(new Char[] { '\"' });
                        return JsonConvert.DeserializeObject<TVTAwesomiumParams>(resultJson);

                    }
                }
                else
                {
                    error = "cannot get token";
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("sendCommandToWebaccess catch error: " + ex.Message);
                // An error answer, such as a refused login, is closed so its connection is released.
                (ex as WebException)?.Response?.Close();
                error = ex.Message;
            }
            // Null signals failure; error holds the exception message or the token failure text.
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ServiceName also serves as the source of the EventLog entries written throughout this
        /// class.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            this.ServiceName = "Service1";
        }

        /// <summary>
        /// Shape of the login answer; only the token is read from it.
        /// </summary>
        public class webApiToken
        {
            public webApiToken() { }

            public string Token { get; set; }
        }
    }

    /// <summary>
    /// Carries a command to and from the web API as JSON. Json.NET writes every public field, and
    /// when reading, fields absent from the answer keep the defaults set here.
    /// </summary>
    public class TVTAwesomiumParams
    {
        //préparation
        public int authType = 0;
        public string username = "";
        public string password = "";
        public string urlAuthen = "";
        public string usernameT = "";
        public string passwordT = "";
        public string clickT = "";
        public int usernameID = 0;
        public int passwordID = 0;
        public int clickID = 0;
        public string myJavascript = "";
        public int delaiAffichage = 60;
        public string authenText = "";
        public string authenText1 = "";
        public int type = 0;
        public int cacheType = 0;
        public string commandLineSwitches = "";
        public int engineType = 0;
        public int delayAfter = 0;
        public int inactivityDelay = 0;
        public int Flags = 0;
        //transfert de fichier
        public int com = 0;    //numéro de commande, obligatoire
        public string command1 = "";   //tout type de chaine: url par exemple
        public string command2 = "";   //utilisé dans une copie, chemin de destination
        public string command3 = "";   //utilisé dans une copie, fichier en base64
        public string command4 = "";
        public string command5 = "";
        public string command6 = "";
        public string command7 = "";
        public string command8 = "";
        public string command9 = "";
        public string command10 = "";
        public int var1 = 0;
        public int var2 = 0;
        public int var3 = 0;
        public int var4 = 0;
        public int var5 = 0;
        public int var6 = 0;
        public int var7 = 0;
        public int var8 = 0;
        public int var9 = 0;
        public int var10 = 0;
        /// <summary>
        /// XmlIgnore affects only XML serialization; Json.NET still includes this field in the JSON
        /// it writes.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string error = "";   //transfert de l'erreur vers la webapi
        /// <summary>
        /// Resets the command and var fields to the same empty and zero values as their
        /// initializers.
        /// </summary>
        public TVTAwesomiumParams()
        {
            this.com = 0;
            this.command1 = "";
            this.command2 = "";
            this.command3 = "";
            this.command4 = "";
            this.command5 = "";
            this.command6 = "";
            this.command7 = "";
            this.command8 = "";
            this.command9 = "";
            this.command10 = "";
            this.var1 = 0;
            this.var2 = 0;
            this.var3 = 0;
            this.var4 = 0;
            this.var5 = 0;
            this.var6 = 0;
            this.var7 = 0;
            this.var8 = 0;
            this.var9 = 0;
            this.var10 = 0;
        }
    }
}
