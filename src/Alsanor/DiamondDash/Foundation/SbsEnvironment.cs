/*
 * Works out the build environment once, from a text resource, and maps it to a game identifier.
 * Env loads lazily on the first read, and unrecognised environments get production-style defaults.
 */
using UnityEngine;
namespace Alsanor.DiamondDash.Foundation
{
    public static class SbsEnvironment
    {
        const string PATH = "SbsEnvironment";

        public enum Type
        {
            NONE,
            DEVELOPMENT,
            STAGING,
            PRODUCTION
        }

        public const string IdCi = "YOUR_CI_GAME_ID";
        public const string IdStaging = "YOUR_STAGING_GAME_ID";
        public const string IdProduction = "YOUR_PRODUCTION_GAME_ID";

        public const string TrackingHost = "t.tracking.example/ddua/w";

        /// <summary>
        /// NONE means the environment has not been loaded yet.
        /// </summary>
        public static Type _env = Type.NONE;

        public static Type Env
        {
            get
            {
                if(_env == Type.NONE)
                {
                    Load();
                }
                return _env;
            }
        }

        /// <summary>
        /// If the resource is missing or its text is not an enum name, the environment falls back
        /// to PRODUCTION. Text reading NONE leaves the field unset, so Load runs again on every
        /// read of Env.
        /// </summary>
        public static void Load()
        {
            TextAsset txt = Resources.Load<TextAsset>(PATH);
            try
            {
                _env = (Type) System.Enum.Parse(typeof(Type), txt.text);
            }
            catch
            {
                _env = Type.PRODUCTION;
            }
        }

        public static void Set(Type type)
        {
        }

        /// <summary>
        /// Reads Env up to twice; each read calls Load only while the value is still NONE.
        /// </summary>
        public static string GameId
        {
            get
            {
                if(Env == Type.DEVELOPMENT)
                {
                    return IdCi;
                }
                if(Env == Type.STAGING)
                {
                    return IdStaging;
                }
                return IdProduction;
            }
        }

        /** 
         * Indicates to the SbsUnitySdk which Facebook App entry to use.
         * See under Facebook App Settings
         * DEV ==> Index 0
         * STA ==> Index 1
         * Otherwise ==> Index 0
         */
        public static int FBAppIndex(Type env)
        {
            if(env == Type.DEVELOPMENT)
            {
                return 0;
            }
            if(env == Type.STAGING)
            {
                return 1;
            }
            return 0;
        }

    }

}
