/*
 * Tutorial view whose only behaviour is replacing the text in its TextMeshPro field.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Tutorial
{
    using PuzzleCore;
    using TMPro;
    using UnityEngine;

    public class TutorialPandaView : View
    {
        [SerializeField] private TextMeshPro _textField;

        public void SetText(string text)
        {
            _textField.text = text;
        }
    }
}
