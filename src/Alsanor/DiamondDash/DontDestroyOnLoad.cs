/*
 * Keeps its GameObject alive across scene loads by marking it in Awake.
 */
using UnityEngine;

namespace Alsanor.DiamondDash
{
    public class DontDestroyOnLoad : MonoBehaviour
    {
        private void Awake()
        {
            Object.DontDestroyOnLoad(gameObject);
        }
    }
}
