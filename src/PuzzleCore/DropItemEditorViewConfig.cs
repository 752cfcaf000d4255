/*
 * Defines a serializable editor view config with a SpriteView and a target Sprite.
 */
using System;
using UnityEngine;

namespace PuzzleCore;

[Serializable]
public struct DropItemEditorViewConfig
{
    public SpriteView spriteView;
    public Sprite targetSprite;
}
