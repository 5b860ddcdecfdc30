/*
 * Loads message definitions and a product id list from JSON files in a settings folder, optionally
 * reloads them when those files change, and uses them to fill in and validate incoming JSON
 * messages. ReadDefinitionFile fills the product list and the definition dictionary. GetDefinition
 * merges a dotted message type with its ancestor types into one definition, which
 * ParseAndValidateMessage applies after adding automatic fields. Shared state is read and replaced
 * under one lock object, which the file-watcher callbacks also take. Dispose stops and releases
 * the watcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IotMessages.Logging;
using fennoren.common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IotMessages.IotManagement
{
    public class IotDefinitionsManager : IDisposable, IDorbefenProductRegistry
    {
        /// <summary>
        /// Computed once per process and written into workstationId and wkAddr when a message lacks
        /// them.
        /// </summary>
        private static readonly JToken WorkstationMacAddress = MacAddrUtil.GetFirstMacAddress();
        /// <summary>
        /// Guards _definitions, _productDefinitions, _contactKey and _watcher; the public readers
        /// and the reload path all take it.
        /// </summary>
        private readonly object _synchronizationObject = new object();
        private readonly DiagnosticLogger _log = new DiagnosticLogger(nameof(IotDefinitionsManager));
        /// <summary>
        /// Keyed by a definition file's name without extension, so "devicealert.json" is found
        /// under "devicealert"; the default comparer makes lookups case-sensitive.
        /// </summary>
        private readonly Dictionary<string, MessageDefinition> _definitions = new Dictionary<string, MessageDefinition>();

        private FileSystemWatcher _watcher;
        /// <summary>
        /// Starts as an empty list so product checks return false, or the unknown id, until a
        /// productids.json file is loaded.
        /// </summary>
        private ProductDefinitions _productDefinitions = new ProductDefinitions { Products = new ProductDefinition[0] };
        /// <summary>
        /// Returned by GetProductIdFromLegacyDeviceId when no product matches.
        /// </summary>
        private readonly Guid _pidUnknown = new Guid("F2135C2F-6A1B-4425-B938-5CBE200DA2E8");
        /// <summary>
        /// Default contact key, used until one is read and whenever the serializer yields none.
        /// </summary>
        private string _contactKey = "ReplaceKeyXXXX";

        /// <summary>
        /// Loads from the default settings folder, then replaces the default contact key with the
        /// one read through JsonContactDataSerializer.
        /// </summary>
        public IotDefinitionsManager(bool monitorChanges) : this(null, monitorChanges)
        {
            _contactKey = new JsonContactDataSerializer().Read()?.ContactKey ?? "ReplaceKeyXXXX";
        }

        /// <summary>
        /// A null folder falls back to LoggingConstants.SettingsFolder. Every *.json file there is
        /// read once up front; only the watcher setup sits inside the try, so an error from
        /// Directory.GetFiles leaves the constructor.
        /// </summary>
        public IotDefinitionsManager(string folder, bool monitorChanges)
        {
            var path = folder ?? LoggingConstants.SettingsFolder;
            _log.Info($"Loading (definitions/ids) from: {path}");
            foreach (var file in Directory.GetFiles(path, "*.json"))
            {
                ReadDefinitionFile(file);
            }

            try
            {
                if (monitorChanges && path != null)
                {
                    // The watcher is built with events off and switched on only after both
                    // handlers are attached, so no change is raised before it can be handled.
                    _watcher = new FileSystemWatcher(path)
                    {
                        Filter = "*.json",
                        NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.CreationTime,
                        EnableRaisingEvents = false
                    };
                    _watcher.Changed += FileChanged;
                    _watcher.Created += FileCreated;
                    _watcher.EnableRaisingEvents = true;
                }
            }
            catch (Exception e)
            {
                // A watcher failure is only logged; _watcher stays null and the definitions
                // already loaded are used without live reload.
                _log.Error($"Error: {e.Message}");
            }
        }

        public bool IsValidProductId(string productId)
        {
            // Text that is not a GUID yields false without taking the lock.
            return Guid.TryParse(productId, out var pid) && IsValidProductId(pid);
        }

        public bool IsValidProductId(Guid productId)
        {
            lock (_synchronizationObject)
            {
                return _productDefinitions.Products.Any(p => p.Id == productId);
            }
        }

        public Guid GetProductIdFromLegacyDeviceId(string legacyDeviceId)
        {
            lock (_synchronizationObject)
            {
                // The comparison ignores case, and the first matching product wins.
                var product = _productDefinitions.Products
                    .FirstOrDefault(p => string.Compare(p.LegacyDeviceId, legacyDeviceId, StringComparison.OrdinalIgnoreCase) == 0);
                var returnVal = product?.Id ?? _pidUnknown;

                var traceDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "FennoRen\\JalrotraConnect\\Trace");
                // Only when a Trace folder already exists under the common application data folder
                // does each call write a new, uniquely named text file recording the input, the
                // resolved id and the product name, which is empty when nothing matched.
                if (Directory.Exists(traceDir))
                {
                    File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), $"FennoRen\\JalrotraConnect\\Trace\\LegacyId_{Guid.NewGuid()}.txt"),
                        $"{legacyDeviceId} : {returnVal} - Product:{product?.Name}");
                }

                return returnVal;
            }
        }

        public ProductDefinition[] Products
        {
            get
            {
                lock (_synchronizationObject)
                {
                    // Returns the current array itself; a reload of productids.json swaps in a new
                    // array rather than changing this one.
                    return _productDefinitions.Products;
                }
            }
        }

        public MessageDefinition GetDefinition(string messageType)
        {
            lock (_synchronizationObject)
            {
                if (messageType == null)
                {
                    return null;
                }

                // Walks from the full type up through each dotted prefix, so "a.b.c" looks up
                // "a.b.c", then "a.b", then "a", leaving types ordered most specific first. If any
                // level has no definition, the whole lookup returns null. An empty string skips
                // the loop and yields defaults with no properties.
                var types = new List<MessageDefinition>();
                var subtype = messageType;

                while (subtype.Length > 0)
                {
                    if (!_definitions.TryGetValue(subtype, out var d))
                    {
                        return null;
                    }

                    types.Add(d);
                    // LastIndexOf returns -1 when no dot remains and 0 for a leading dot; both cut
                    // the string to empty and end the loop.
                    var i = subtype.LastIndexOf('.');
                    subtype = subtype.Substring(0, i > 0 ? i : 0);
                }

                // Each scalar comes from the most specific level that sets it. Archive days and
                // daily upload limit fall back to 5 when no level sets them, while Priority and
                // FileNameTemplate may stay null.
                var r = new MessageDefinition
                {
                    Priority = types.FirstOrDefault(t => t.Priority != null)?.Priority,
                    MaxArchiveDays = types.FirstOrDefault(t => t.MaxArchiveDays != null)?.MaxArchiveDays ?? 5,
                    MaxDailyUploadMb = types.FirstOrDefault(t => t.MaxDailyUploadMb != null)?.MaxDailyUploadMb ?? 5,
                    FileNameTemplate = types.FirstOrDefault(t => t.FileNameTemplate != null)?.FileNameTemplate
                };

                // Properties are merged by name. The most specific level's object is kept, becomes
                // required if any ancestor requires it, and takes an ancestor's regex when its own
                // is blank. Properties without a name are dropped.
                var props = new Dictionary<string, ValidationProperty>();
                foreach (var msg in types)
                {
                    foreach (var value in msg.Properties)
                    {
                        if (string.IsNullOrWhiteSpace(value.Name))
                        {
                            continue;
                        }

                        if (props.TryGetValue(value.Name, out var old))
                        {
                            if (value.Required)
                            {
                                old.Required = true;
                            }
                            if (string.IsNullOrWhiteSpace(old.ValidationRegex))
                            {
                                old.ValidationRegex = value.ValidationRegex; // set to non-null if old.ValidationRegex is null
                            }              
                        }
                        else
                        {
                            props[value.Name] = value;
                        }
                    }
                }
                r.Properties = props.Values.ToArray();
                return r;
            }
        }

        public JObject ParseAndValidateMessage(string jsonMessage, MessageDefinition messageDefinition)
        {
            var json = new JObject();
            try
            {
                // DateParseHandling.None keeps date strings as text, so datetime validation and
                // the returned message see the sender's original value.
                json = JsonConvert.DeserializeObject<JObject>(jsonMessage,
                    new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

                if (json == null)
                {
                    _log.Info($"Deserialized message is null {jsonMessage}");
                    return null;
                }

                // Automatic fields are filled before validation, so definitions that require them
                // pass even when the sender left them out.
                PopulateAutomaticProperties(json, messageDefinition.Priority, _contactKey);

                var hasErrors = false;
                // Required properties are checked first, then the rest by name. The loop does not
                // stop at the first failure, so every invalid property is logged, but any failure
                // makes the result null.
                foreach (var propDef in messageDefinition.Properties.OrderByDescending(i => i.Required).ThenBy(i => i.Name))
                {
                    if (!ValidateProperty(json, propDef))
                    {
                        hasErrors = true;
                        _log.Info($"{propDef.Name} could not be validated {FormatField(json[propDef.Name])}");
                    }
                }

                return hasErrors ? null : json;
            }
            catch (Exception e)
            {
                // Any exception, including malformed JSON, is logged and yields null; json is
                // still the empty object if deserialization itself threw.
                _log.Info($"message >{json}<");
                _log.Info($"message priority >{messageDefinition.Priority}<");
                _log.Error(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Fills only fields that are missing or blank and leaves the sender's values in place;
        /// messageId is also replaced when it is not a GUID or is the empty GUID.
        /// </summary>
        private static void PopulateAutomaticProperties(JObject message, string priority, string contactKey)
        {
            // One new GUID is shared, so a high-priority message missing both ids gets the same
            // value for messageId and alertId.
            var id = Guid.NewGuid().ToString();
            if (!message.TryGetValue("messageId", out var t) || !Guid.TryParse(t.ToString(), out var guid) || guid == Guid.Empty)
            {
                message["messageId"] = id;
            }

            // alertId is added only when the definition's priority is exactly "high".
            if (priority == MessageDefinitionPriorityValues.High && (!message.TryGetValue("alertId", out t) || !Guid.TryParse(t.ToString(), out guid) || guid == Guid.Empty))
            {
                message["alertId"] = id;
            }

            if (!message.TryGetValue("contactKey", out t) || string.IsNullOrWhiteSpace(t.ToString()))
            {
                message["contactKey"] = contactKey;
            }

            if (!message.TryGetValue("workstationId", out t) || string.IsNullOrWhiteSpace(t.ToString()))
            {
                message["workstationId"] = WorkstationMacAddress;
            }

            if (!message.TryGetValue("wkAddr", out t) || string.IsNullOrWhiteSpace(t.ToString()))
            {
                message["wkAddr"] = WorkstationMacAddress;
            }

            // One local-time reading feeds timeStamp, date and daylightSavings, so the generated
            // values agree; the "o" format is the round-trip form that the strict datetime check
            // accepts.
            var now = DateTime.Now;
            if (!message.TryGetValue("timeStamp", out t) || string.IsNullOrWhiteSpace(t.ToString()))
            {
                message["timeStamp"] = now.ToString("o", System.Globalization.CultureInfo.InvariantCulture);
            }

            if (!message.TryGetValue("date", out t) || string.IsNullOrWhiteSpace(t.ToString()))
            {
                message["date"] = now.ToString("o", System.Globalization.CultureInfo.InvariantCulture);
            }

            if (!message.TryGetValue("daylightSavings", out t) || string.IsNullOrWhiteSpace(t.ToString()))
            {
                message["daylightSavings"] = now.IsDaylightSavingTime();
            }
        }

        /// <summary>
        /// Returns true for a valid property or an absent optional one. parentNode only prefixes
        /// log messages, as in "items[2].name".
        /// </summary>
        private bool ValidateProperty(JObject message, ValidationProperty property, string parentNode = null)
        {
            if (property.Required && !message.ContainsKey(property.Name))
            {
                _log.Info($"Required property, {(parentNode == null ? "": parentNode + ".")}{property.Name}, not present, property invalid.");
                return false;
            }

            if (!message.ContainsKey(property.Name))
            {
                _log.Info($"Optional property, {(parentNode == null ? "" : parentNode + ".")}{property.Name}, not present, property valid.");
                return true;
            }

            // A present property whose definition has no ValueType fails.
            if (property.ValueType == null)
            {
                _log.Info($"Definition for property, {(parentNode == null ? "" : parentNode + ".")}{property.Name}, doesn't define type.  Property invalid.");
                return false;
            }

            var messageToVerify = message[property.Name];
            switch (property.ValueType)
            {
                case "string":
                    // A JSON null passes the string type check. The regex runs on FormatField's
                    // text, so GUIDs are matched in lower-case hyphenated form.
                    return (messageToVerify.Type == JTokenType.String || messageToVerify.Type == JTokenType.Null)
                           &&
                           (string.IsNullOrWhiteSpace(property.ValidationRegex) ||
                            System.Text.RegularExpressions.Regex.IsMatch(FormatField(message[property.Name]), property.ValidationRegex));
                case "bool":
                    return messageToVerify.Type == JTokenType.Boolean;
                case "number":
                    // Integer and float tokens both count as numbers.
                    return messageToVerify.Type == JTokenType.Integer || messageToVerify.Type == JTokenType.Float;
                case "array":
                    // A null token passes only with AllowNull; otherwise valid starts from the
                    // type check.
                    var valid = messageToVerify.Type == JTokenType.Array;
                    if (property.AllowNull && messageToVerify.Type == JTokenType.Null)
                    {                       
                        return true;
                    }

                    // Each element is checked against ObjectDefinitions, with a 1-based index in
                    // its log path, and checking stops at the first failing element. When there
                    // are no definitions, the ?? keeps the type check result.
                    int i = 1;
                    foreach (var item in messageToVerify.Children())
                    {
                        valid = ValidateObjectDefinitions(property.ObjectDefinitions, (JObject)item, $"{ property.Name}[{i++}]") ?? valid;
                        if (!valid)
                        {
                            break;
                        }
                    }
                    return valid;
                case "object":
                    var isValidObject = messageToVerify.Type == JTokenType.Object;
                    // A null object passes only with AllowNull; when ObjectDefinitions is null,
                    // the ?? below keeps the type check result.
                    if (property.AllowNull && messageToVerify.Type == JTokenType.Null)
                    {
                        return true;
                    }

                    // The object as a whole is checked against the object definitions.
                    if (isValidObject)
                    {
                        isValidObject = ValidateObjectDefinitions(property.ObjectDefinitions, (JObject)messageToVerify, property.Name) ?? isValidObject;
                    }
                    return isValidObject;
                case "datetime":
                    // Datetime values must be strings or null, and a null or blank string passes
                    // only with AllowNull.
                    if (messageToVerify.Type != JTokenType.String && messageToVerify.Type != JTokenType.Null)
                    {
                        return false;
                    }

                    var dt = message[property.Name].ToString();
                    if (property.AllowNull && (messageToVerify.Type == JTokenType.Null || string.IsNullOrWhiteSpace(dt)))
                    {
                        return true;
                    }

                    DateTime parsedValue;
                    // Strict ISO 8601 round-trip text is tried first; any other text the invariant
                    // culture can parse still passes, but with a warning.
                    if (DateTime.TryParseExact(dt, "o", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out parsedValue))
                    {
                        return true;
                    }

                    if (DateTime.TryParse(dt, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsedValue))
                    {
                        _log.Warn($"Warning! - Relaxed datetime validation performed for: {property.Name}:{dt}.  Update DORBEFEN client to use round trip format specification compliant with ISO 8601.");
                        return true;
                    }

                    return false;
            }

            // An unknown ValueType string is accepted with a warning rather than rejected.
            _log.Warn($"Warning! - Unknown PropertyType[{property.ValueType}]");
            return true;
        }

        /// <summary>
        /// Returns null when there are no definitions, so callers keep their own result through ??.
        /// Otherwise it checks properties required-first and stops at the first failure.
        /// </summary>
        private bool? ValidateObjectDefinitions(ObjectDefinition objectDefinitions, JObject message, string parentNode)
        {
            if (objectDefinitions == null)
            {
                return null;
            }

            foreach (var propDef in objectDefinitions.Properties.OrderByDescending(i => i.Required).ThenBy(i => i.Name))
            {
                if (!ValidateProperty(message, propDef, parentNode))
                {
                    return false;
                }
            }

            return true;
        }

        private static string FormatField(JToken token)
        {
            var tokenString = token?.ToString() ?? "";
            // Text that parses as a GUID, with or without braces, is rewritten in lower-case
            // hyphenated form. Other text passes through unchanged, and a null token becomes an
            // empty string.
            return !Guid.TryParse(tokenString, out Guid guid) ? tokenString : guid.ToString().ToLower();
        }

        public void Dispose()
        {
            // Events are turned off and the field is cleared under the lock, so a reload, which
            // also checks _watcher, sees either a live watcher or null.
            lock (_synchronizationObject)
            {
                if (_watcher != null)
                {
                    _watcher.EnableRaisingEvents = false;
                    _watcher?.Dispose();
                    _watcher = null;
                }
            }
        }

        private void FileChanged(object sender, FileSystemEventArgs e)
        {
            ProcessFileChanges(e);
        }

        private void FileCreated(object sender, FileSystemEventArgs e)
        {
            ProcessFileChanges(e);
        }

        private void ProcessFileChanges(FileSystemEventArgs e)
        {
            lock (_synchronizationObject)
            {
                try
                {
                    if (_watcher != null)
                    {
                        //do not recursively call this method
                        _watcher.EnableRaisingEvents = false;
                    }
                    switch (e.ChangeType)
                    {
                        case WatcherChangeTypes.Created:
                        case WatcherChangeTypes.Changed:
                            {
                                _log.Info($"Definition file changed, reloading: {e.FullPath}");
                                ReadDefinitionFile(e.FullPath);
                                // The contact key is re-read on every definition file change.
                                _contactKey = new JsonContactDataSerializer().Read()?.ContactKey ?? "ReplaceKeyXXXX";
                                return;
                            }
                    }
                }
                finally
                {
                    // The finally re-enables events on every path, including when reading throws.
                    if (_watcher != null)
                    {
                        _watcher.EnableRaisingEvents = true;
                    }
                }
            }
        }

        private void ReadDefinitionFile(string filePath)
        {
            lock (_synchronizationObject)
            {
                // Up to five attempts are made. After each failure the waits are 100, 200, 300 and
                // 400 ms, and on the fifth failure the error is logged and the previous state is
                // kept.
                int retry = 5;
                while (true)
                {
                    try
                    {
                        var f = new FileInfo(filePath);
                        // productids.json, in any letter case, replaces the whole product list;
                        // every other file adds or replaces one message definition.
                        if (f.Name.ToLower() == "productids.json")
                        {
                            _productDefinitions = JsonConvert.DeserializeObject<ProductDefinitions>(File.ReadAllText(filePath));
                        }
                        else
                        {
                            var def = JsonConvert.DeserializeObject<MessageDefinition>(File.ReadAllText(filePath));
                            _definitions[Path.GetFileNameWithoutExtension(f.Name)] = def;
                        }
                        return;
                    }
                    catch (Exception e)
                    {
                        if (--retry > 0)
                        {
                            _log.Info($"Retrying file load: {filePath}");
                            Thread.Sleep((5 - retry) * 100);
                            continue;
                        }

                        _log.Error($"Error: {e.Message}");
                        return;
                    }
                }
            }
        }
    }
}
