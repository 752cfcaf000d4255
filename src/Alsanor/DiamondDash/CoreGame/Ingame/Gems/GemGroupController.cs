/*
 * Removes gem groups from the board. For each gem, it clears the view's child objects and then
 * hits the gem's position through the injected HitEntity. It posts one remove event for the whole
 * batch through Events. It also builds entity arrays and lists from sets, and switches groups
 * between normal and miss-click sprites.
 */
using System.Collections.Generic;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects;
using Object = UnityEngine.Object;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Gems
{
    public class GemGroupController : Controller
    {
        [Inject]
        private ViewFactory _viewFactory;
        [Inject]
        private HitEntity _hitEntity;
        [Inject]
        private Events _events;

        /// <summary>
        /// The set's entities come first, followed by the group items. For example, a set of 2 and
        /// a group of 3 give an array of length 5, with indexes 0 to 1 from the set and 2 to 4 from
        /// the group. An entity present in both appears twice.
        /// </summary>
        public static Entity[] CreateEntityArrayByCombineWithHashList(GemGroup group, HashSet<Entity> entities)
        {
            Entity[] ret = new Entity[(group.Items.Length + entities.Count)];
            entities.CopyTo(ret, 0);
            group.Items.CopyTo(ret, entities.Count);
            return ret;
        }

        public static List<Entity> CreateEntityListFromHashList(HashSet<Entity> entities)
        {
            List<Entity> ret = new List<Entity>();
            ret.AddRange(entities);
            return ret;
        }

        public void RemoveGemsFromBoard(Entity[] gems, GemDestroyEffectType destroyEffect)
        {
            // Child objects are cleared before each hit. The event is posted once after the loop,
            // so listeners receive every gem together.
            for (int i = 0; i < gems.Length; ++i)
            {
                RemoveSubObjectsFromEntity(gems[i]);
                _hitEntity.HitPositionAndNeighbors(gems[i], 1, null, 0);
            }

            _events.PostRemoveGems(gems, destroyEffect);
        }

        public void RemoveGemGroupFromBoard(GemGroup group, GemDestroyEffectType destroyEffect = GemDestroyEffectType.Default)
        {
            RemoveGemsFromBoard(group.Items, destroyEffect);
        }

        public void RemoveSubObjectsFromGemGroup(GemGroup gemGroup)
        {
            for (int i = 0; i < gemGroup.Items.Length; ++i)
            {
                RemoveSubObjectsFromEntity(gemGroup.Items[i]);
            }
        }

        /// <summary>
        /// A null entity or view is skipped. Unity destroys the objects later in the frame, so the
        /// children are still present while the loop walks the transform.
        /// </summary>
        public void RemoveSubObjectsFromEntity(Entity entity)
        {
            if (entity != null && entity.view != null)
            {
                //iterate through child objects and destroy them
                foreach (UnityEngine.Transform elementTransform in entity.view.transform)
                {
                    Object.DestroyObject(elementTransform.gameObject);
                }
            }
        }

        /// <summary>
        /// UpdateSprite runs first, and then the gem is switched to its miss-click sprite. Entities
        /// without a view are skipped. Views whose SpriteView is not a GemSpriteView only get the
        /// update. ToggleMissclick throws if the entity type is not "Gem".
        /// </summary>
        public void GrayscaleGemGroup(GemGroup group)
        {
            for (int i = 0; i < group.Size(); i++)
            {
                Entity entity = group.Items[i];
                if (entity.view == null)
                {
                   continue;
                }
                
                entity.view.UpdateSprite();
                
                var gemSprite = entity.view.SpriteView as GemSpriteView;
                if (gemSprite != null)
                {
                    gemSprite.ToggleMissclick(entity, true);
                }
            }
        }

        /// <summary>
        /// Unlike GrayscaleGemGroup, this does not call UpdateSprite. ToggleMissclick with false
        /// restores the color sprite through SetSprite.
        /// </summary>
        public void ResetGrayscaleGemGroup(GemGroup group)
        {
            for (int i = 0; i < group.Size(); i++)
            {
                Entity entity = group.Items[i];
                if (entity.view == null)
                {
                   continue;
                }
                
                var gemSprite = entity.view.SpriteView as GemSpriteView;
                if (gemSprite != null)
                {
                    gemSprite.ToggleMissclick(entity, false);
                }
            }      
        }
    }

}
