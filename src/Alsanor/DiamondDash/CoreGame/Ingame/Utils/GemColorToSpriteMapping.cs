using System;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Utils {
    /// <summary>
    /// A simple class used to create serialized dictionaries in Unity.
    /// </summary>
    [Serializable]
    public class GemColorToSpriteMapping : GemColorToTypeMapping <UnityEngine.Sprite> {
    }
}
