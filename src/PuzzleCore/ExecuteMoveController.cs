/*
 * Performs a swap of two board entities: a moves from one cell toward the other and b, if present,
 * the reverse way, each flagged as swapping and remembering its start cell. The two are linked as
 * partners; with no b, a pooled placeholder at a's position becomes a's partner. A sound plays and
 * the start cell is stored.
 */
using UnityEngine;

namespace PuzzleCore
{
public class ExecuteMoveController : Controller
{
    [Inject] private Sounds sounds;
    [Inject] private Pool pool;
    [Inject] private Grid grid;
    [Inject] private Events events;

    private IntVector2 lastInputPosition;

    private Direction lastInputDirection = Direction.Down;

    public void Execute(PossibleMove move)
    {
		var a = move.origin;
		var b = move.target;

		// Each entity's current move target serves as its cell, so b is dereferenced here and must
		// not be null even though ExecuteSwap accepts a null b.
		ExecuteSwap(a, b, a.move.target, b.move.target);
	}

    public void ExecuteSwap(Entity a, Entity b, IntVector2 from, IntVector2 to)
    {
        Engine.Log("Input", "Swap", "Swapped from {0} to {1}", from, to);
 
        SwapEntity(a, from, to, true);
        if (b != null)
        {
            SwapEntity(b, to, from, false);
            a.swap.partner = b;
            b.swap.partner = a;
        }
        else
        {
            var placeholder = CreatePlaceholder(a);
            a.swap.partner = placeholder;
        }
		sounds.swap.Play();

		lastInputPosition = from;
    }

    public void ConfirmValidMove()
    {
    }

    private Entity CreatePlaceholder(Entity a)
    {
        var p = pool.CreateEntity();
        p.type = EntityType.Placeholder;
        p.layer = Layer.Item;
        p.position = a.position;
        p.move.target = a.gridPosition;
        return p;
    }

    private void SwapEntity(Entity e, IntVector2 from, IntVector2 to, bool swapOriginator = false)
    {
        e.Move(from, to, 0.12f);
        e.swap.originator = swapOriginator;
        e.swap.from = from;
        e.swap.active = true;
    }
}
}
