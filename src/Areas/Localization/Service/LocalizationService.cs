/*
 * Looks up translated strings by dotted key in an embedded JSON resource for each culture, and
 * records each key it can't find in a JSON file on disk. Instance keeps one service per culture,
 * and each one's constructor flattens the nested resource JSON into a key-to-text dictionary
 * through ReadStream and ReadTree. Localized turns a path into a key and returns the stored text
 * if there is one. Otherwise it merges the key and its default text into the generated file, under
 * a semaphore shared by all instances. TryWriteLocalizedData builds the nested shape back with
 * Add, the reverse of ReadTree.
 */
namespace CustomerShop.Domain.Areas.Localization.Service {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Web;
    using CustomerShop.Domain.Areas.Localization.Ressources;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class LocalizationService
    {
        /// <summary>
        /// Holds one instance per culture, so each culture's resource is read and parsed only once
        /// per process.
        /// </summary>
        private static readonly ConcurrentDictionary<CultureInfo, LocalizationService> Services = new ConcurrentDictionary<CultureInfo, LocalizationService>();

        private static readonly Semaphore localWriter = new Semaphore(1, 1);

        private readonly FileInfo generatedTranslationsFile;
        
        private readonly string _ressourceName;

        private LocalizationService(CultureInfo cultureInfo)
        {
            // The culture's name goes into the file name, for example "fr-FR" gives
            // "translations-fr-FR.json".
            _ressourceName = string.Format("translations-{0}.json", cultureInfo);
            
            string dir = null;
            if (HttpContext.Current != null)
                dir = HttpContext.Current.Server.MapPath("/");

            // Outside a web request dir stays null, so the file name alone is used and the path
            // resolves against the process's working directory.
            generatedTranslationsFile = new FileInfo(Path.Combine(dir ?? "", "generated_" + _ressourceName));

            LocalizeDictionary = ReadFromRessource();
        }

        /// <summary>
        /// If two threads miss at the same time, both construct an instance, but TryAdd keeps only
        /// the first, and the second lookup returns that stored one to both callers.
        /// </summary>
        public static LocalizationService Instance(CultureInfo cultureInfo)
        {
            LocalizationService result;
            
            if (Services.TryGetValue(cultureInfo, out result))
                return result;
            Services.TryAdd(cultureInfo, new LocalizationService(cultureInfo));
            Services.TryGetValue(cultureInfo, out result);
            return result;
        }

        public string Localized(string defaultText, params string[] path)
        {
            // Spaces become underscores, dots inside a segment are dropped and the text is
            // lowercased. For example ("Cart Page", "Total.Amount") gives "cart_page.totalamount".
            var key = string.Join(".", path.Select(p => p.Replace(" ", "_").Replace(".", "").ToLowerInvariant()));
            if (LocalizeDictionary.ContainsKey(key))
                return Formatted(LocalizeDictionary[key]);

            if (IsRelease())
                return Formatted(defaultText);

            // The semaphore is static, so the read and rewrite of the file by every culture's
            // instance in this process are serialized and no other request's new key is lost.
            localWriter.WaitOne();
            try
            {
                generatedTranslationsFile.Refresh();
                // The file is read again on every miss, so keys recorded earlier, including those
                // from other cultures' instances, are kept when it is rewritten.
                IDictionary<string, string> local = generatedTranslationsFile.Exists
                                      ? ReadFromGeneratedFile()
                                      : new Dictionary<string, string>();

                // The file is rewritten only when the key is new, so asking again for the same
                // missing key costs a read but no write.
                if (!local.ContainsKey(key))
                {
                    local.Add(key, defaultText);
                    TryWriteLocalizedData(local);
                }

                if (FullLocalizationWrite)
                {
                    // Recorded entries win over resource entries that have the same key, and the
                    // merged set is sorted by key before it is written.
                    var dicOrdered = local.Concat(LocalizeDictionary.Where(k => !local.ContainsKey(k.Key)))
                        .OrderBy(d => d.Key)
                        .ToDictionary(d => d.Key, f => f.Value);

                    TryWriteLocalizedData(dicOrdered);
                }
            }
            finally
            {
                localWriter.Release();
            }

            // This path returns the default text without passing it through Formatted.
            return defaultText;
        }

        public IDictionary<string, string> LocalizeDictionary { get; }

        /// <summary>
        /// The setting is read on each call. A missing or unparsable value gives false.
        /// </summary>
        private static bool FullLocalizationWrite
        {
            get
            {
                bool result;
                bool.TryParse(ConfigurationManager.AppSettings["Locale-full-write"], out result);
                return result;
            }
        }

        private static string Formatted(string source)
        {
            if (string.IsNullOrWhiteSpace(source))
                return source;

            // Puts an HTML line break before each CRLF, so "a\r\nb" becomes "a<br />\r\nb".
            return source.Replace("\r\n", "<br />\r\n");
        }

        private bool IsRelease()
        {
            return false;
        }

        private void TryWriteLocalizedData(IDictionary<string, string> localizedTexts)
        {
            var json = new Dictionary<string, dynamic>();
            foreach (var key in localizedTexts.Keys)
            {
                // Splits "cart.title" with text "Cart" into the queue cart, title, Cart. The text
                // travels as the last item.
                var all = key.Split('.').Concat(new[] { localizedTexts[key] });
                var pile = new Queue<string>(all);
                Add(json, pile);
            }
           
            // Called while Localized holds the semaphore. FileMode.Create empties the file before
            // it is rewritten.
            using (var fs = generatedTranslationsFile.Open(FileMode.Create, FileAccess.Write, FileShare.None))
            using (var wstream = new StreamWriter(fs, new UTF8Encoding()))
            using (var json_writer = new JsonTextWriter(wstream))
            {
                var serializer = new JsonSerializer();
                serializer.Serialize(json_writer, json);
            }
        }

        public string Raw()
        {
            // The type overload prefixes the name with RessourceAnchor's namespace to find the
            // embedded resource. The text is returned as stored, without parsing.
            using (var stream = typeof(RessourceAnchor).Assembly.GetManifestResourceStream(typeof(RessourceAnchor), _ressourceName))
            using (var textReader = new StreamReader(stream))
                return textReader.ReadToEnd();
        }

        public object RawObject()
        {
            using (var stream = typeof(RessourceAnchor).Assembly.GetManifestResourceStream(typeof(RessourceAnchor), _ressourceName))
            using (var textReader = new StreamReader(stream))
                return textReader.ReadToEnd();
        }


        private IDictionary<string, string> ReadFromRessource()
        {
            IDictionary<string, string> result = new Dictionary<string, string>();

            using (var stream = typeof(RessourceAnchor).Assembly.GetManifestResourceStream(typeof(RessourceAnchor), _ressourceName))
            {
                // With no resource for the culture the dictionary is empty, so every lookup misses
                // and falls back to its default text.
                if (stream == null)
                    return new Dictionary<string, string>();
                return ReadStream(stream, result);
            }
        }

        private IDictionary<string, string> ReadFromGeneratedFile()
        {
            IDictionary<string, string> result = new Dictionary<string, string>();

            // The file is opened with FileShare.None. Localized calls this only while it holds the
            // semaphore.
            using (var stream = generatedTranslationsFile.Open(FileMode.Open, FileAccess.Read, FileShare.None))
            {
                return ReadStream(stream, result);
            }
        }

        private static IDictionary<string, string> ReadStream(Stream stream, IDictionary<string, string> result)
        {
            dynamic translations;

            using (var reader = new StreamReader(stream))
            using (var json_reader = new JsonTextReader(reader))
            {
                var serializer = new JsonSerializer();
                translations = serializer.Deserialize<JObject>(json_reader);
            }

            ReadTree(ref result, translations);
            return result;
        }

        private static void ReadTree(ref IDictionary<string, string> local, JToken source)
        {
            // Any object that has a "text" property becomes an entry keyed by its property names
            // joined with dots, as Localized builds its keys, also for names with brackets or
            // parentheses. For example {"cart":{"title":{"text":"Cart"}}} gives "cart.title" =
            // "Cart". Values that are not objects are skipped.
            var jobject = source as JObject;
            if (jobject == null)
                return;
            foreach (var pair in jobject)
            {
                if (pair.Key == "text")
                    local.Add(string.Join(".", source.AncestorsAndSelf().OfType<JProperty>().Reverse().Select(p => p.Name)), pair.Value.Value<string>());
                else
                    ReadTree(ref local, pair.Value);
            }
        }
        
        /// <summary>
        /// Consumes one queue item per level. While more items remain, the item is a property name
        /// and Add descends into that child, creating it if missing. The last item is stored as
        /// "text". Keys "cart" = "Cart" and "cart.title" = "Title" give
        /// {"cart":{"text":"Cart","title":{"text":"Title"}}}, which ReadTree reads back into both
        /// keys.
        /// </summary>
        private static void Add(dynamic source, Queue<string> queue)
        {
            var key = queue.Dequeue();
            if (!source.ContainsKey(key))
            {
                var child = new Dictionary<string, dynamic>();

                if (queue.Count == 0)
                {
                    source.Add("text", key);
                }
                else
                {
                    source.Add(key.ToLowerInvariant(), child);
                    Add(child, queue);
                }
            }
            else
            {
                if (queue.Count == 0)
                {
                // An existing "text" is kept, so the first value added for a key wins.
                if (!source.ContainsKey("text"))
                {
                    source.Add("text", key);
                }
                }
                else
                    Add(source[key], queue);
            }
        }
    }
}

namespace CustomerShop.Domain.Areas.Localization.Ressources {
    /// <summary>
    /// Has no members in use. Only its assembly and namespace are used, to locate the embedded
    /// translation resources.
    /// </summary>
    sealed class RessourceAnchor {
        public RessourceAnchor() {
        }
    }
}
