/*
 * Displays one reward as its amount and an icon chosen by reward type. Configure writes the amount
 * text and asks GetRewardSprite for the icon. GetRewardSprite maps each known type to its
 * serialized sprite and returns null otherwise.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;

public class RewardEntryComponent : MonoBehaviour
{
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private TextMeshProUGUI _quantityTxt;

    [Header("Reward Sprites")]
    [SerializeField]
    private Sprite _goldRewardImg;
    [SerializeField]
    private Sprite _coinsRewardImg;
    [SerializeField]
    private Sprite _bombSprite;
    [SerializeField]
    private Sprite _timeSprite;
    [SerializeField]
    private Sprite _colorSplashSprite;
    [SerializeField]
    private Sprite _blackHoleSprite;
    [SerializeField]
    private Sprite _superCubeSprite;
    
    public void Configure(GlobalTournamentSetupCall.BackendResponse.Reward reward)
    {
        // The amount is shown as plain ToString output, with no formatting.
        _quantityTxt.text = reward.Amount.ToString();
        _icon.sprite = GetRewardSprite(reward);
    }

    private Sprite GetRewardSprite(GlobalTournamentSetupCall.BackendResponse.Reward reward)
    {
        Sprite sprite = null;
        // A reward without a type gets a null sprite.
        if (reward.Type != null)
        {
            // A type value not listed below leaves the sprite null.
            switch (reward.Type.Value)
            {
                case GlobalTournamentReward.Gold:
                    sprite = _goldRewardImg;
                    break;
                case GlobalTournamentReward.Coins:
                    sprite = _coinsRewardImg;
                    break;
                case GlobalTournamentReward.Bomb:
                    sprite = _bombSprite;
                    break;
                case GlobalTournamentReward.Time:
                    sprite = _timeSprite;
                    break;
                case GlobalTournamentReward.Color:
                    sprite = _colorSplashSprite;
                    break;
                case GlobalTournamentReward.Hole:
                    sprite = _blackHoleSprite;
                    break;
                case GlobalTournamentReward.Sort:
                    sprite = _superCubeSprite;
                    break;
            }    
        }
        return sprite;
    }
}
