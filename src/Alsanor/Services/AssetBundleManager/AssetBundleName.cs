/*
 * Parses and represents asset bundle names: a base name, an optional underscore followed by a
 * 32-digit lowercase hex hash, and an optional dot followed by a variant. Instances keep only the
 * base name and variant; GetHash reads the hash separately. Equality and hashing use the rebuilt
 * qualified name, so two names that differ only in hash compare equal.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Alsanor.Services.AssetBundleManager
{
    public class AssetBundleName
    {
        /// <summary>
        /// The hashed alternative is tried first, and the greedy basename backtracks until an
        /// underscore is followed by 32 hex digits. The pattern is not anchored, so it matches the
        /// first fitting substring. Example: "ui/menu_" plus 32 hex digits plus ".hd" gives
        /// basename "ui/menu", that hash, and variant "hd".
        /// </summary>
        private static readonly Regex Regex = new Regex(@"(((?<basename>[^.]+)_(?<hash>[0-9a-f]{32}))|((?<basename>[^.]+)))(\.(?<variant>\w+))?");

        private string _qualifiedName;

        public AssetBundleName(string qualifiedName)
        {
            var match = Regex.Match(qualifiedName);

            // Because basename needs at least one non-dot character, only input made entirely of
            // dots fails, for example the empty string.
            if (!match.Success)
            {
                throw new ArgumentException("Could not parse bundle name", "qualifiedName");
            }
                
            var groups = match.Groups;

            BaseName = groups["basename"].ToString();
            // An absent variant group yields an empty string, which Nullify turns into null.
            Variant = Nullify(groups["variant"].ToString());
        }

        public AssetBundleName(string baseName, string variant)
        {
            BaseName = baseName;
            Variant = Nullify(variant);
        }

        public static string GetHash(string qualifiedName)
        {
            var match = Regex.Match(qualifiedName);

            if (!match.Success)
            {
                throw new ArgumentException("Could not parse bundle name", "qualifiedName");
            }
                
            var hashGroup = match.Groups["hash"];
            // Null when the name has no hash part.
            return hashGroup.Success ? hashGroup.ToString() : null;
        }

        public static string GetBaseName(string qualifiedName)
        {
            var match = Regex.Match(qualifiedName);
            if (!match.Success)
            {
                throw new ArgumentException("Could not parse bundle name", "qualifiedName");
            }

            return match.Groups["basename"].ToString();
        }
        
        public string BaseName { get; private set; }
        public string QualifiedName
        {
            get {
                // Built once and cached. The cache stays correct because BaseName and Variant are
                // set only in the constructors.
                if (_qualifiedName == null)
                {
                    var builder = new StringBuilder(BaseName);

                    if (Variant != null)
                    {
                        builder
                        .Append('.')
                        .Append(Variant);
                    }

                    _qualifiedName = builder.ToString();
                }

                return _qualifiedName;
            }
        }
        public string Variant { get; private set; }
        public bool HasVariant { get { return !string.IsNullOrEmpty(Variant); } }
        /// <summary>
        /// The directory part of the base name: "ui/menu" gives "ui", and a name without a path
        /// separator gives an empty string.
        /// </summary>
        public string ParentName { get { return Path.GetDirectoryName(BaseName); } }

        public static explicit operator AssetBundleName(string qualifiedName) 
        {
            return new AssetBundleName(qualifiedName);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AssetBundleName);
        }

        public bool Equals(AssetBundleName other)
        {
            return other != null && QualifiedName == other.QualifiedName;
        }

        public override int GetHashCode()
        {
            return QualifiedName.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("[AssetBundleName: BaseName={0}, Variant={1}]", BaseName, Variant ?? "<none>");
        }

        private static Hash128 ParseHash(string str)
        {
            return string.IsNullOrEmpty(str) ? default(Hash128) : Hash128.Parse(str);
        }

        private static string Nullify(string str)
        {
            return string.IsNullOrEmpty(str) ? null : str;
        }
    }
}
