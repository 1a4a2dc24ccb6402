/*
 * Describes the running build. Major, minor and build come from the assembly version, and Date is
 * the link timestamp read from the assembly file's PE header. The value is computed lazily, once,
 * on the first read of Current.
 */
using System;
using System.IO;
using System.Reflection;

namespace CustomerShop.Domain.Areas.Versioning
{
    public class Version
    {
        private static readonly Lazy<Version> version = new Lazy<Version>(ReadVersion);

        private static Version ReadVersion()
        {
            // Asking for UTC keeps Date independent of the server's time zone.
            var linkerTime = GetLinkerTime(typeof (Version).Assembly, TimeZoneInfo.Utc);
            var versionNumber = typeof (Version).Assembly.GetName().Version;
            return new Version
            {
                Major = versionNumber.Major,
                Minor = versionNumber.Minor,
                Build = versionNumber.Build,
                Date = linkerTime
            };
        }

        public static Version Current
        {
            get { return version.Value; }
        }

        public int Major { get; set; }
        public int Minor { get; set; }
        public long Build { get; set; }
        public DateTime Date { get; set; }

        public override string ToString()
        {
            // Date is formatted with the current thread culture.
            return string.Format("{0}.{1}.{2} ({3})", Major, Minor, Build, Date);
        }

        /// <summary>
        /// Reads the first 2048 bytes of the file. Offset 0x3C holds the position of the PE header,
        /// and the 32-bit seconds-since-1970 timestamp sits 8 bytes past it, after the signature,
        /// machine and section count fields. Any failure returns DateTime.MinValue, including an
        /// empty Location or a header offset beyond the buffer.
        /// </summary>
        private static DateTime GetLinkerTime(Assembly assembly, TimeZoneInfo target = null)
        {
            try
            {
                var filePath = assembly.Location;

                var buffer = new byte[2048];

                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    stream.Read(buffer, 0, 2048);

                var headerOffset = BitConverter.ToInt32(buffer, 0x3C);

                var secondsSince1970 = BitConverter.ToInt32(buffer, headerOffset + 8);

                var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                var linkTimeUtc = epoch.AddSeconds(secondsSince1970);

                // A null target means local time.
                var tz = target ?? TimeZoneInfo.Local;
                return TimeZoneInfo.ConvertTimeFromUtc(linkTimeUtc, tz);
            }
            catch (Exception)
            {
                return DateTime.MinValue;
            }
        }
    }
}
