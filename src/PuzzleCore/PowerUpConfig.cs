/*
 * Stores power-up settings with charge rules keyed by type name. Unity's serializer cannot store
 * dictionaries, so OnBeforeSerialize copies the dictionary into the _charge array and
 * OnAfterDeserialize rebuilds it from that array. Clone creates new ChargeConfig objects, but they
 * share the original single and multi arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleCore {
    [Serializable]
    public class PowerUpConfig: ISerializationCallbackReceiver, ICloneable {
        public bool enabled;
        public Dictionary<string, ChargeConfig> charge = new Dictionary<string, ChargeConfig>();

        [SerializeField]
        ChargeConfig[] _charge;

        [Serializable]
        public class ChargeConfig {
            public string type;
            public int[] single;
            public int[] multi;
        }

        public void OnBeforeSerialize() {
            _charge = null;
            if(charge != null) {
                _charge = new ChargeConfig[charge.Count];
                int i = 0;
                foreach(var pair in charge) {
                    // Writes each key into its entry's type field so the key can be restored after
                    // deserialization.
                    pair.Value.type = pair.Key;
                    _charge[i++] = pair.Value;
                }
            }
        }

        public void OnAfterDeserialize() {
            if(_charge != null) {
                for(int i = 0; i < _charge.Length; i++) {
                    // Entries are added to the existing dictionary without clearing it, and a
                    // later duplicate type overwrites an earlier one.
                    charge[_charge[i].type] = _charge[i];
                }
            }
        }

        public ChargeConfig GetChargeConfig(string type) {
            ChargeConfig result;
            // An entry with a null or empty single array counts as missing, so single = {} returns
            // null.
            if(charge.TryGetValue(type, out result) && result.single != null && result.single.Length > 0) {
                return result;
            }
            return null;
        }

        public object Clone() {
            return new PowerUpConfig {
                enabled = enabled,
                charge = charge.ToDictionary(c => c.Key, c => new ChargeConfig {
                    single = c.Value.single,
                    multi = c.Value.multi
                })
            };
        }
    }

    public static class PowerUpConfigExtensioons {
        /// <summary>
        /// Returns null when the config itself is null instead of throwing.
        /// </summary>
        public static PowerUpConfig.ChargeConfig TryGetChargeConfig(this PowerUpConfig powerUpConfig, string type) {
            return powerUpConfig != null ? powerUpConfig.GetChargeConfig(type) : null;
        }
    }
}
