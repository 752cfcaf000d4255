/*
 * Value type for a major.minor.build version read from a text resource. Ordering and == use a
 * single packed integer, major * 100000 + minor * 1000 + build, which keeps the parts apart only
 * while minor stays below 100 and build below 1000. Equals and GetHashCode instead compare the
 * three fields. Load parses the resource through GetVersionFromString.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;

namespace Versioning
{
    public struct Version
    {
        /// <summary>
        /// Resources.Load path, relative to a Resources folder and without extension; the next
        /// constant names the same file as a project asset path.
        /// </summary>
        public const string VERSION_FILE_NAME = "Settings/Version";
        public const string VERSION_FILE_NAME_RESOURCES = "Assets/Resources/Settings/Version.txt";
        private const int BUILD_DIGITS = 3;
        private const int MINOR_DIGITS = 2;
        private const int MINIMUM_MAJOR_DIGITS = 1;
        private const int ALL_DIGITS = 6;
        
        /// <summary>
        /// Anchored, so exactly three dot-separated digit runs are accepted; "1.2" or "1.2.3-beta"
        /// do not match.
        /// </summary>
        private static Regex rexVersionNumber = new Regex(@"^(?<major>[0-9]+)\.(?<minor>[0-9]+)\.(?<build>[0-9]+)$");

        public int major;
        public int minor;
        public int build;

        public Version(int major, int minor, int build)
        {
            this.major = major;
            this.minor = minor;
            this.build = build;
        }

        public int VersionAsNumber
        {
            get { return GetVersionAsNumber(major, minor, build); }
        }

        #region Formatting

        public string ToMajorMinorString()
        {
            return String.Format("{0}.{1}", this.major, this.minor);
        }

        public string ToPaddedShortString()
        {
            return String.Format("{0}.{1:D" + MINOR_DIGITS + "}", this.major, this.minor);
        }

        public override string ToString()
        {
            return String.Format("{0}.{1}.{2}", this.major, this.minor, this.build);
        }

        public string ToPaddedString()
        {
            // Pads minor to two and build to three digits: 2.5.7 becomes "2.05.007", the same
            // widths the packed number reserves.
            return String.Format("{0}.{1:D" + MINOR_DIGITS + "}.{2:D" + BUILD_DIGITS + "}", this.major, this.minor, this.build);
        }

        #endregion

        #region Int conversion

        public static int GetVersionAsNumber(int major, int minor, int build)
        {
            // For example, 2.15.7 gives 2 * 100000 + 15 * 1000 + 7 = 215007. Parts beyond those
            // widths overlap: 1.0.1000 and 1.1.0 both give 101000.
            return major * ShiftBy(MINOR_DIGITS + BUILD_DIGITS) + minor * ShiftBy(BUILD_DIGITS) + build;
        }

        public int GetAsNumber()
        {
            return GetVersionAsNumber(this.major, this.minor, this.build);
        }

        #endregion

        private static int ShiftBy(int e)
        {
            return (int)Mathf.Pow(10, e);
        }

        /// <summary>
        /// Ordering goes by the packed number, so 1.9.0 is lower than 1.10.0 (109000 &lt; 110000).
        /// </summary>
        public bool IsLowerThan(Version other)
        {
            int version = this.GetAsNumber();
            int otherVersion = other.GetAsNumber();
            return version < otherVersion;
        }

        public bool Equals(Version other)
        {
            return this.major == other.major && this.minor == other.minor && this.build == other.build;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is Version && Equals((Version)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = this.major;
                hashCode = (hashCode * 397) ^ this.minor;
                hashCode = (hashCode * 397) ^ this.build;
                return hashCode;
            }
        }

        #region Comparison

        public static bool operator==(Version v1, Version v2)
        {
            // Unlike Equals, this compares packed numbers, so the two agree only while the parts
            // are within the packing range.
            return v1.VersionAsNumber == v2.VersionAsNumber;
        }

        public static bool operator !=(Version v1, Version v2)
        {
            return !(v1 == v2);
        }

        #endregion

        #region Static

		public static Version Load()
		{
			TextAsset versionAsset = Resources.Load<TextAsset>(VERSION_FILE_NAME);
            try // get version from file on disk
            { 
                // A missing asset makes versionAsset null and .text throws; that, a non-matching
                // string or an int.Parse overflow all land in the catch and yield 0.0.0.
                return GetVersionFromString(versionAsset.text);
            }
            catch
            {
                return new Version();
            }
		}
			
        public static void Save(Version version)
        {
        }

        public static Version GetVersionFromString(string versionString)
        {
            Version version;
            version = new Version();

            Match m = rexVersionNumber.Match(versionString);
            if (m.Success)
            {
                version.major = int.Parse(m.Groups["major"].Value);
                version.minor = int.Parse(m.Groups["minor"].Value);
                version.build = int.Parse(m.Groups["build"].Value);
            }
            else
            {
                throw new ArgumentException("Could not be parsed as version string: " + versionString);
            }

            return version;
        }

        #endregion
    }
}
