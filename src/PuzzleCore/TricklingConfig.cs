/*
 * Per-level trickling settings marked Serializable: whether DetectTricklingArea splits the board
 * into multiple areas, and which TricklingMode DirectionalTrickling uses.
 */
using System;
using UnityEngine;

namespace PuzzleCore
{
    [Serializable]
    public class TricklingConfig: ISerializationCallbackReceiver
    {
        // Detect Trickling Area
        public bool MultipleAreas;
        
        // Directional Trickling
        public TricklingMode tricklingMode;

        /// <summary>
        /// Both serialization callbacks are empty, so the fields are stored exactly as set.
        /// </summary>
        public void OnBeforeSerialize()
        {
            
        }

        public void OnAfterDeserialize()
        {
            
        }
    }
}
