namespace Alsanor.DiamondDash.CoreGame.Ingame.Input {
    /// <summary>
    /// Names the entity types that taps on the board are matched against.
    /// </summary>
    public static class InputController {
        public const string GemEntity = "Gem";
    }
}
