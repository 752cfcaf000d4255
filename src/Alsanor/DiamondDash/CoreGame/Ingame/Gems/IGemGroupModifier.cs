/*
 * Defines a modifier, identified by a string Id, that is handed a GemGroup through AssignGemGroup.
 */
using Alsanor.DiamondDash.CoreGame.Models;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Gems;

public interface IGemGroupModifier
{
    string Id { get; }
    void AssignGemGroup(GemGroup group);
}
