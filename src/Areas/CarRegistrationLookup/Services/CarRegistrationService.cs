/*
 * Looks up a vehicle by registration number and saves what it finds. Lookup starts from the stored
 * registration and scrapes the SKAT motor register only when a stored raw page is missing, then
 * parses the two HTML pages into the registration. It matches a catalogue car by type approval
 * number, falls back to a chain of reducers over the description, and finally asks an external
 * service for a replacement plate, which restarts the lookup. The three register requests must run
 * in order on one CookieContainer: the start page for the form token, the search post, then tab 1.
 * Unless a replacement takes over, the registration is saved with a text log of the steps.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using CustomerShop.Domain.Areas.CarRegistrationLookup.Model;
using CustomerShop.Domain.Areas.CarRegistrationLookup.Model.Reducers;
using CustomerShop.Domain.Areas.CarRegistrationLookup.Repositories;
using CustomerShop.Domain.Areas.PCDWarning;
using CustomerShop.Domain.Model;
using CustomerShop.Domain.Repositories;
using HtmlAgilityPack;
using Newtonsoft.Json;
using UriExtend;

namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Services
{
    public class CarRegistrationService
    {
        /// <summary>
        /// Holds the SKAT session data 
        /// </summary>
        private class SkatSession
        {
            public SkatSession(string formToken)
            {
                FormToken = formToken;
            }

            /// <summary>
            /// Posted back as dmrFormToken in the search form body.
            /// </summary>
            public string FormToken { private set; get; }
        }

        /// <summary>
        /// Each call on this repository opens its own connection, so the service keeps no
        /// connection between lookups.
        /// </summary>
        private readonly CarRegistrationRepository carRegistrationRepository = new CarRegistrationRepository();

        /// <summary>
        /// Falls back to a built-in address when the CarRegister-Url setting is absent. Because the
        /// field is static, the setting is read once when the type initialises.
        /// </summary>
        private static readonly Uri RegisterUrl = new Uri(ConfigurationManager.AppSettings["CarRegister-Url"] ?? "https://motorregister.skat.dk");

        /// <summary>
        /// Fetched first to start the session and read the form token. CreateRequest also sends it
        /// as the Referer on every request.
        /// </summary>
        private static readonly Uri InitialUrl =
            new Uri(RegisterUrl,
                "/dmr-front/appmanager/skat/dmr?_nfpb=true&_nfpb=true&_pageLabel=vis_koeretoej_side&_nfls=false");

        /// <summary>
        /// If true, a stored registration that already has a matched car is returned without a new lookup.
        /// </summary>
        private static bool UseCachedResults = false;

        /// <summary>
        /// Performs the lookup and insertion of information.
        /// </summary>
        /// <param name="registrationNumber">The licence plate number to look up.</param>
        /// <returns>A car registration</returns>
        public CarRegistration Lookup(string registrationNumber)
        {
            var hasPCDVariance = false;
            // result is reused throughout: first it holds the parse output, then the stored row if
            // there is one, and finally it is the object that is saved and returned.
            CarRegistration result;

            // An unparsable number returns whatever the parse left in result, with no lookup and
            // no save. On success, result supplies the RegistrationNumber used as the storage key.
            if (!CarRegistration.TryParseRegistrationNumber(registrationNumber, out result))
            {
                return result;
            }

            // First check repository
            var carRegistration = this.carRegistrationRepository[result.RegistrationNumber];
            if (carRegistration != null)
            {
                // The stored row replaces the fresh parse result, so its saved raw pages and
                // fields are reused below.
                result = carRegistration;

                // While UseCachedResults is false, a stored registration with a matched car is
                // still re-matched and saved again, so catalogue changes are picked up.
                if (result.Car.HasValue && UseCachedResults)
                {
                    return result;
                }
            }

            // Create logger       
            using (var logger = new StringWriter(new StringBuilder()))
            {
                logger.WriteLine($"Looking for {registrationNumber}");

                // The register is contacted only when either raw page is empty. A stored row that
                // has both pages is matched again from its saved fields.
                if (string.IsNullOrWhiteSpace(result.RawResponse) || string.IsNullOrWhiteSpace(result.RawResponseTab1))
                {
                    DecorateCarRegistrationWithSKATInformation(registrationNumber, result);
                }

                Car car = null;

                // Find car by approval number
                if (!string.IsNullOrWhiteSpace(result.TypeApprovalNumber) && result.TypeApprovalSubNumber > 0)
                {
                    // This exact match runs only when there is an approval number and a sub-number
                    // above 0.
                    var carRepository = new CarRepository();
                    car =
                        carRepository.ByApprovalNumber(result.TypeApprovalNumber, result.TypeApprovalSubNumber);
                    if (car != null)
                        logger.WriteLine(
                            $"Found by TypeApprovalNumber and TypeApprovalSubNumber ({result.TypeApprovalNumber}, {result.TypeApprovalSubNumber})");
                }               

                // quality stays -1 when the car was found by approval number. Only the description
                // search sets it.
                int quality = -1;
                if (car == null)
                {
                    // Used when there is no approval-number match. It returns null when the
                    // description is empty or the reducers leave no candidate.
                    car = FindByDescription(result, logger, out quality, out hasPCDVariance);
                }
                
                if (car == null)
                {
                    logger.WriteLine("Car not found, trying to find via replacement");
                    // GetReplacement returns null on any failure, and the registration is then
                    // saved without a car.
                    var replacement = GetReplacement(registrationNumber);                    
                    if (!string.IsNullOrWhiteSpace(replacement))
                    {
                        // Stops recursion on the same plate. The comparison ignores case because
                        // GetReplacement lowercases its result.
                        if (string.Equals(replacement, registrationNumber, StringComparison.InvariantCultureIgnoreCase))
                        {
                            logger.WriteLine("Replacement is the same, aborting.");
                        }
                        else
                        {
                            logger.WriteLine($"Replacement found: {replacement}, performing new search on replacement");
                            // The recursive call does its own repository check, scrape and save.
                            // This registration and its log are returned unsaved.
                            return Lookup(replacement);
                        }
                    }
                }

                if (car != null)
                {
                    result.Car = car.CarId;
                    result.Brand = car.Brand;
                    result.Series = car.Series;
                    result.Quality = quality;
                    // ModelYear?.Year passes null when no model year was parsed.
                    result.HasPCDVariance = new PCDWarningService().ShouldWarn(car, result.ModelYear?.Year);
                }

                // The log is saved with the registration whether or not a car was matched.
                result.Log = logger.GetStringBuilder().ToString();
                carRegistrationRepository.SaveOrUpdate(result);
            }            

            return result;
        }

        /// <summary>
        /// Returns null with quality -1 when there is no description. Otherwise it builds a
        /// LookupContext and runs the reducers on it, then returns the first remaining candidate
        /// along with the context's quality and variance flag.
        /// </summary>
        internal Car FindByDescription(CarRegistration carRegistration, TextWriter logger, out int quality, out bool hasPcdVariance)
        {
            quality = -1;
            hasPcdVariance = false;
            if (string.IsNullOrWhiteSpace(carRegistration.Description))
            {
                return null;
            }

            // InitialRegistration takes priority over ModelYear as the context date, and both may
            // be null. Every reducer below reads and updates this one context in turn, so each
            // works on what the earlier ones left; the listed order is the matching order.
            var context = new LookupContext(carRegistration.Description,
                carRegistration.InitialRegistration ?? carRegistration.ModelYear, carRegistration.EFTypeApprovalNumber, carRegistration.EngineSize);

            // Reduce
            new BrandReducer(logger).Reduce(context);
            new SeriesReducer(logger).Reduce(context);

            new ABENumberReducer(logger).Reduce(context);
            new YearsReducer(logger).Reduce(context);
            new EngineKWReducer(logger).Reduce(context);
            new EngineSizeReducer(logger).Reduce(context);
            new HorsepowersReducer(logger).Reduce(context);
            new DoorsReducer(logger).Reduce(context);

            new OtherWordReducer(logger).Reduce(context);

            new SimilarCarReducer(logger).Reduce(context);

            quality = context.Quality;
            hasPcdVariance = context.HasPCDVariance;
            // This is the first candidate left after all reducers, or null if none remain.
            return context.Result.FirstOrDefault();
        }

        /// <summary>
        /// Reads the second tab page. It stores the raw HTML, then takes the first span in the row
        /// of the label containing "rste effekt" and stores the integer before the first '.' as
        /// EngineSize. A missing label, a missing span or a non-numeric value leaves EngineSize
        /// unchanged and adds no error.
        /// </summary>
        internal static void ParseStreamTab1(Stream stream, CarRegistration carRegistration)
        {
            // stream.Length needs a seekable stream; both callers pass a MemoryStream. An empty
            // page is recorded as an error on the registration.
            if (stream == null || !stream.CanRead || stream.Length == 0)
            {
                carRegistration.AddError("Empty response from provider");
                return;
            }

            // leaveOpen is true so the stream survives the reader's disposal and can be parsed as
            // HTML below.
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
            {
                carRegistration.RawResponseTab1 = reader.ReadToEnd();
            }

            // Rewinds after ReadToEnd so HtmlDocument.Load reads from the start.
            stream.Position = 0;
     
            // A page without the expected labels or spans, such as an error page, selects an empty
            // collection rather than null.
            var doc = new HtmlDocument { OptionEmptyCollection = true };
            doc.Load(stream, Encoding.UTF8);

            var nodes = doc.DocumentNode.SelectNodes("//label");
            var label = nodes.FirstOrDefault(l => l.InnerText.Contains("rste effekt"));
            if (label == null) return;
            // The value span sits in the label's grandparent row, not next to the label.
            var parent = label.ParentNode.ParentNode;

            var rowElements = parent.SelectNodes(".//span").ToList();
            if (!rowElements.Any())
                return;

            var valueSpan = rowElements.First();
            if (valueSpan == null || string.IsNullOrWhiteSpace(valueSpan.InnerText))
            {
                return;
            }

            var power = valueSpan.InnerText;
            if (string.IsNullOrWhiteSpace(power)) return;

            // Keeps only the text before the first '.'. For example, "75.0" splits into "75" and
            // "0", giving 75.
            var parts = power.Split('.');
            if (parts.Length == 0) return;

            int engineSize;
            // Text that is not an integer leaves EngineSize unchanged.
            if(!int.TryParse(parts[0], out engineSize))
            {
                return;
            }

            carRegistration.EngineSize = engineSize;
        }

        /// <summary>
        /// Reads the first tab page. It stores the raw HTML, then fills ModelYear,
        /// InitialRegistration, Description, the type approval number and sub-number, and the EF
        /// type approval number from labelled rows. A missing approval label or value adds an
        /// error, and parsing carries on to the next block.
        /// </summary>
        internal static void ParseStreamTab0(Stream stream, CarRegistration carRegistration)
        {
            if (stream == null || !stream.CanRead || stream.Length == 0)
            {
                carRegistration.AddError("Empty response from provider");
                return;
            }

            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
            {
                carRegistration.RawResponse = reader.ReadToEnd();
            }

            stream.Position = 0;
            
            // A page without the expected labels or spans, such as an error page, selects an empty
            // collection rather than null.
            var doc = new HtmlDocument { OptionEmptyCollection = true };
            doc.Load(stream, Encoding.UTF8);

            // Model year
            var modelyear = GetValueFromGrandparent(doc.DocumentNode, "Model-");
            // A missing or non-numeric model year leaves ModelYear unchanged.
            if (!string.IsNullOrWhiteSpace(modelyear))
            {
                int year;
                if (int.TryParse(modelyear, out year))
                {
                    // Only years 1901 to 2999 are accepted, and each becomes 1 January of that
                    // year. For example, 2015 becomes 2015-01-01.
                    if (year > 1900 && year < 3000)
                        carRegistration.ModelYear = new DateTime(year, 1, 1);
                }
            }

            // Initial registration
            var initialRegistration = GetValue(doc.DocumentNode, "rste registrerings");
            if (!string.IsNullOrWhiteSpace(initialRegistration))
            {
                DateTime registration;
                // Parsed with Danish culture, so a day-first date such as 03-04-2015 reads as 3
                // April 2015. A failed parse leaves InitialRegistration unchanged.
                if (DateTime.TryParse(initialRegistration, new CultureInfo("DA-dk"), DateTimeStyles.None,
                    out registration))
                    carRegistration.InitialRegistration = registration;
            }

            // Null when the label or its value is missing, and then FindByDescription returns no
            // car.
            carRegistration.Description = GetValue(doc.DocumentNode, "rke, Model, Variant");

            {
                // The type approval number comes from the first span in the label's grandparent
                // row, and the sub-number is parsed from the same text.
                var nodes = doc.DocumentNode.SelectNodes(".//label");
                var label = nodes.FirstOrDefault(l => l.InnerText.Contains("Typeanmeldelses"));
                if (label == null)
                {
                    carRegistration.AddError("Invalid response from provider");
                }
                else
                {
                    var parent = label.ParentNode.ParentNode;

                    var span = parent.SelectNodes(".//span").FirstOrDefault();
                    if (span == null || string.IsNullOrWhiteSpace(span.InnerText))
                    {
                        carRegistration.AddError("Invalid response from provider");
                    }
                    else
                    {
                        string number;
                        if (!CarRegistration.TryParseTypeApprovalNumber(span.InnerText, out number))
                        {
                            carRegistration.AddError("Unable to parse type approval number");
                        }
                        else
                        {
                            carRegistration.TypeApprovalNumber = number;

                            int subnumber;
                            // The parse result is ignored and whatever sub-number it outputs is
                            // stored. Lookup only uses it when it is above 0.
                            CarRegistration.TryParseTypeApprovalSubNumber(span.InnerText, out subnumber);
                            carRegistration.TypeApprovalSubNumber = subnumber;
                        }
                    }
                }
            }


            {
                // The EF approval block comes last, so its early returns skip no other field.
                var nodes = doc.DocumentNode.SelectNodes(".//label");
                var label = nodes.FirstOrDefault(l => l.InnerText.Contains("EF-Type-godkendelsenr"));
                if (label == null)
                {
                    carRegistration.AddError("Invalid response from provider");
                    return;
                }

                var parent = label.ParentNode.ParentNode;

                var span = parent.SelectNodes(".//span").FirstOrDefault();
                if (span == null || string.IsNullOrWhiteSpace(span.InnerText))
                {
                    carRegistration.AddError("Invalid response from provider");
                    return;
                }

                // Trimmed, since span text can carry surrounding whitespace.
                carRegistration.EFTypeApprovalNumber = span.InnerText.Trim();
            }
        }

        /// <summary>
        /// Takes the last span under the label's direct parent; GetValueFromGrandparent is the same
        /// but looks one level higher, under the grandparent.
        /// </summary>
        private static string GetValue(HtmlNode documentNode, string fieldName)
        {
            // Labels are searched before spans, and the first element whose text contains
            // fieldName wins. The document is loaded with OptionEmptyCollection, so a page with no
            // labels or spans gives empty sets rather than null for Concat.
            var nodes = documentNode.SelectNodes("//label").Concat(documentNode.SelectNodes("//span"));
            var fieldNode = nodes.FirstOrDefault(l => l.InnerText.Contains(fieldName));
            if (fieldNode == null) return null;

            var parent = fieldNode.ParentNode;

            var rowElements = parent.SelectNodes(".//span").ToList();
            if (!rowElements.Any())
                return null;

            // If the matched field is itself the only span in its parent, its own text is returned
            // as the value.
            var valueSpan = rowElements.Last();
            if (valueSpan == null || string.IsNullOrWhiteSpace(valueSpan.InnerText))
            {
                return null;
            }

            return valueSpan.InnerText;
        }

        private static string GetValueFromGrandparent(HtmlNode documentNode, string fieldName)
        {
            var nodes = documentNode.SelectNodes("//label").Concat(documentNode.SelectNodes("//span"));
            var fieldNode = nodes.FirstOrDefault(l => l.InnerText.Contains(fieldName));
            if (fieldNode == null) return null;

            // Used only for the "Model-" field.
            var parent = fieldNode.ParentNode.ParentNode;

            var rowElements = parent.SelectNodes(".//span").ToList();
            if (!rowElements.Any())
                return null;

            var valueSpan = rowElements.Last();
            if (valueSpan == null || string.IsNullOrWhiteSpace(valueSpan.InnerText))
            {
                return null;
            }

            return valueSpan.InnerText;
        }

        /// <summary>
        /// Runs three requests on one CookieContainer so they share a session: a GET of the start
        /// page for the form token, a POST of the search, then a GET of result tab 1. Each response
        /// is buffered in memory before it is parsed. A missing token or any caught exception ends
        /// the scrape and keeps whatever fields were already set.
        /// </summary>
        private static void DecorateCarRegistrationWithSKATInformation(string registrationNumber, CarRegistration carRegistration)
        {
            var cookieContainer = new CookieContainer();

            var skatSession = GetSkatSessionData(cookieContainer);
            if (skatSession == null)
            {
                return;
            }

            // The method "post" overrides CreateRequest's default GET, and the form body is
            // written below.
            var request = CreateRequest(cookieContainer, new Uri(RegisterUrl,
                "/dmr-front/appmanager/skat/dmr?_nfpb=true&_windowLabel=kerne_vis_koeretoej&kerne_vis_koeretoej_actionOverride=%2Fdk%2Fskat%2Fdmr%2Ffront%2Fportlets%2Fkoeretoej%2Fnested%2FfremsoegKoeretoej%2Fsearch&_pageLabel=vis_koeretoej_side"),
                "post");

            // A refused connection is traced, like the failures below.
            Stream requestStream;
            try
            {
                requestStream = request.GetRequestStream();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
                return;
            }

            // Disposing the writer flushes the form body and closes the request stream before
            // GetResponse is called.
            using (var writer = new StreamWriter(requestStream))
            {
                writer.Write("dmrFormToken=");
                writer.Write(skatSession.FormToken);
                writer.Write("&kerne_vis_koeretoejwlw-radio_button_group_key%3A%7BactionForm.soegekriterie%7D=REGISTRERINGSNUMMER&kerne_vis_koeretoej%7BactionForm.soegeord%7D=");
                writer.Write(registrationNumber);
                writer.Write("&kerne_vis_koeretoejactionOverride%3Asearch=S%C3%B8g");
            }

            try
            {
                // The response is copied into memory because the parsers need a seekable stream:
                // they read it twice, once as raw text and once as HTML, and check its Length.
                using (var stream = new MemoryStream())
                {
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        using (var sourceStream = response.GetResponseStream())
                        {
                            // A null response stream returns without parsing or recording an
                            // error.
                            if (sourceStream == null)
                                return;
                            sourceStream.CopyTo(stream);
                        }
                    }

                    stream.Position = 0;
                    ParseStreamTab0(stream, carRegistration);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
                return;
            }

            // The GET of tab 1 runs only when the search request threw nothing, and it relies on
            // the cookies gathered so far.
            request = CreateRequest(cookieContainer, new Uri(RegisterUrl,
                "/dmr-front/appmanager/skat/dmr?_nfpb=true&_windowLabel=kerne_vis_koeretoej&kerne_vis_koeretoej_actionOverride=%2Fdk%2Fskat%2Fdmr%2Ffront%2Fportlets%2Fkoeretoej%2Fnested%2FvisKoeretoej%2FselectTab&kerne_vis_koeretoejdmr_tabset_tab=1&_pageLabel=vis_koeretoej_side"));

            try
            {
                using (var stream = new MemoryStream())
                {
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        using (var sourceStream = response.GetResponseStream())
                        {
                            if (sourceStream == null)
                                return;
                            sourceStream.CopyTo(stream);
                        }
                    }

                    stream.Position = 0;
                    ParseStreamTab1(stream, carRegistration);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
                return;
            }            
        }

        /// <summary>
        /// Returns a session holding the value of the dmrFormToken input from the start page. It
        /// returns null when the input or its value attribute is missing, or when the request
        /// throws; the exception is traced. Cookies from the response go into the given container
        /// for the later requests.
        /// </summary>
        private static SkatSession GetSkatSessionData(CookieContainer cookieContainer)
        {
            var request = CreateRequest(cookieContainer, InitialUrl);

            SkatSession result = null;
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    using (var stream = response.GetResponseStream())
                    {
                        var doc = new HtmlDocument();
                        doc.Load(stream);

                        // This document is loaded without OptionEmptyCollection, so SelectNodes
                        // returns null on no match, hence the ?. operator.
                        var tokenNode = doc.DocumentNode.SelectNodes("//input[@name='dmrFormToken']")?.FirstOrDefault();
                        if (tokenNode == null)
                        {
                            return null;
                        }

                        var attr = tokenNode.Attributes["value"];
                        if (attr == null)
                            return null;

                        result = new SkatSession(attr.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }

            return result;
        }

        /// <summary>
        /// Every request gets the caller's cookie container, fixed browser-style headers and the
        /// start page as Referer. The method defaults to GET.
        /// </summary>
        private static HttpWebRequest CreateRequest(CookieContainer container, Uri url, string method = "get")
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = container;

            request.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:14.0) Gecko/20100101 Firefox/14.0";
            request.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Referer = InitialUrl.ToString();
            request.Method = method;

            return request;
        }

        /// <summary>
        /// Asks an external plate service for a replacement plate. It sends a random session id
        /// both as the PHPSESSID cookie and as a query parameter on the AJAX search. It returns the
        /// plate parsed from the first status entry, or null on a non-success status, an unreadable
        /// stream, a missing or unmatched status, or any exception, which is traced.
        /// </summary>
        public static string GetReplacement(string registrationNumber)
        {
            var baseUrl = ConfigurationManager.AppSettings["PlateReplacement-Url"] ?? "http://www.nummerplade.net";
            var baseUri = new Uri(baseUrl);

            // A new 32-hex-digit id is made on each call, so no session carries over between
            // lookups.
            var sessionKey = Guid.NewGuid().ToString("N");
            var cookieContainer = new CookieContainer();

            // The cookie is scoped to the configured host, so it only goes with requests to that
            // host.
            cookieContainer.Add(new Cookie() { Name = "PHPSESSID", Value = sessionKey, Domain = baseUri.Host });

            var handler = new HttpClientHandler() { CookieContainer = cookieContainer };
            using (var client = new HttpClient(handler))
            {
                client.DefaultRequestHeaders.Add("X-Requested-With", "XMLHttpRequest");
                
                // loadingUri is used only as the Referer and is never requested itself.
                var loadingUri = new Uri(baseUri, $"/loading/").AddQuery(new
                {
                    PHPSESSID = sessionKey,
                    skriv = registrationNumber
                });
                client.DefaultRequestHeaders.Referrer = loadingUri;
                
                var url = new Uri(baseUri, $"/ajax/soeg.html").AddQuery(new
                {
                    PHPSESSID = sessionKey,
                    skriv = registrationNumber
                });                
                HttpResponseMessage response = null;
                try
                {
                    // Blocks on the async call. ConfigureAwait(false) keeps the continuation off
                    // any captured synchronisation context.
                    response = client.GetAsync(url).ConfigureAwait(false).GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                    {
                        return null;
                    }

                    using (var responseStream = response.Content.ReadAsStreamAsync().ConfigureAwait(false).GetAwaiter().GetResult())
                    {
                        if (!responseStream.CanRead)
                        {
                            return null;
                        }

                        using (var reader = new StreamReader(responseStream))
                        {
                            using (var jsonReader = new JsonTextReader(reader))
                            {
                                var serializer = new JsonSerializer();
                                var result = serializer.Deserialize<NummerpladeNetResponse>(jsonReader);
                                // An empty body reads as null.
                                return result?.ParseRegistrationNumber();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex);
                    return null;
                }
                finally
                {
                    // Disposes the response on every exit path, including the early null returns.
                    response?.Dispose();
                }                
            }
        }

        /// <summary>
        /// Json.NET matches member names to JSON keys case-insensitively, so "status" binds to
        /// Status.
        /// </summary>
        private class NummerpladeNetResponse
        {
            //  {"redirect":1,"new_plate":1,"status":[{"status_code":3,"status_msg":"Switch URL 2","status_title":"78514,495,618,153,6,50248,2154f88cb63d7c0fc856798cd4021714"},{"status_code":4,"status_msg":"Switch URL 3","status_title":"78526,495,618,153,3,50234,103720730b19ed28d4d11c2ad22bdee5"}]}
            public NummerpladeNetStatus[] Status;

            public string ParseRegistrationNumber()
            {
                if (this.Status == null || this.Status.Length == 0)
                {
                    return null;
                }

                // Only the first status entry is consulted; any later entries are ignored.
                return this.Status.First().ParseRegistrationNumber();
            }
        }

        private class NummerpladeNetStatus
        {
            /// <summary>
            /// The match is greedy, so it captures from "regnr=" to the last double quote in the
            /// title. For example, a title ending in regnr=ab12345" gives "ab12345".
            /// </summary>
            private static readonly Regex regex = 
                new Regex("regnr=(.*)\"", RegexOptions.Compiled);

            public string ParseRegistrationNumber()
            {
                // Only entries with status code 3 are parsed; any other code gives null.
                if (this.Status_code != 3)
                {
                    return null;
                }

                var match = regex.Match(this.Status_title);
                if (!match.Success || match.Groups.Count < 2)
                {
                    return null;
                }

                var value = match.Groups[1].Value;
                if (string.IsNullOrWhiteSpace(value))
                {
                    return null;
                }

                // Lowercased and trimmed. Lookup compares this value to the original number
                // ignoring case and, if they differ, recurses with it.
                return value.ToLowerInvariant().Trim();
            }

            // "status_code":3,"status_msg":"Switch URL 2","status_title":"78*514*495*618*153*6*50248*2154f88cb63d7c0fc856798cd4021714"}
            public Int32 Status_code { get; set; }
            /// <summary>
            /// Json.NET binds these properties to the status_code and status_title keys
            /// case-insensitively.
            /// </summary>
            public String Status_title { get; set; }
        }
    }
}
