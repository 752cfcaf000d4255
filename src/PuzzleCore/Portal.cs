/*
 * Links pairs of portal fields so that a trickling item at an entrance is moved to the matching
 * exit and queued to fall out from there. It also provides the level editor brushes, views and
 * connecting lines for portals. Portal ids come from the configuration: odd ids are entrances,
 * even ids are exits, and id n pairs with n+1. At level start the portals are sorted by id and
 * linked two by two, and each exit carries a queue-only SpawningComponent that OnTryFillSpawnQueue
 * feeds by teleporting the item next to the linked entrance. In the editor, painting, replacing
 * and reloading keep the other links and the line drawn from each exit to its entrance in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace PuzzleCore {

    public class Portal : Feature {

        [Inject] private Grid grid;
        [Inject] private Pool pool;
        [Inject] private MoveSystem moveSystem;
        

        const string Entrance = "Entrance";
        const string Exit = "Exit";

        /// <summary>
        /// Field cells with definition "P" become non-hittable, indestructible, blocking portals.
        /// The id parsed from the configuration decides entrance or exit and the prefab name
        /// "PortalEntrance" or "PortalExit".
        /// </summary>
        public void OnInitField(Entity e) {

            if (e.definition == "P") {

                e.type = "Portal";

                e.portal.id = e.ParseConfiguration();
                e.hitable = false;
                e.destructable = false;
                e.blocking = true;

                var isEntrance = IsEntrance(e.portal.id);
                e.prefab = "Portal" + (isEntrance ? Entrance : Exit);

                // Only exits receive a SpawningComponent, limited to spawning from its queue, so
                // an exit produces items only after Teleport has put one there.
                if (!isEntrance) {
                    e.spawning = new SpawningComponent();
                    e.spawning.spawnOnlyFromQueue = true;
                }

            }
        }


        /// <summary>
        /// Pairing is positional: the portals sorted by id are linked as elements 0 and 1, 2 and 3,
        /// and so on. With ids 1, 2, 3, 4 this links 1 to 2 and 3 to 4; an odd count leaves the
        /// last portal without an other.
        /// </summary>
        public void OnLevelInitialized() {

            // collect all portals
            var portals = grid.fields.Flatten().Where(IsPortal).OrderBy(f => f.portal.id).ToArray();

            // connect portal entrances and exits with each other
            for (int i = 1; i < portals.Length; i += 2) {
                var entrance = portals[i - 1];
                var exit = portals[i];
                entrance.portal.other = exit;
                exit.portal.other = entrance;
            }


        }


        public void OnTryFillSpawnQueue(Entity field) {

            // Only exits act, and only once they are linked, so the exit pulls from its entrance
            // rather than the entrance pushing.
            if (IsPortalExit(field) && field.portal.other != null) {

                // The candidate is the item one step further in y from the entrance's grid
                // position, read through GetItemIfValid.
                var itemAbove = grid.GetItemIfValid(field.portal.other.gridPosition.NewWithDeltaY(1));
                if (itemAbove != null && itemAbove.trickling) {
                    // An item that is standing still or already approaching its target is
                    // teleported. An item still mid-move is left for a later fill attempt.
                    if (!itemAbove.move.active || itemAbove.move.approaching) {
                        Teleport(itemAbove, field.portal.other, field);
                    }
                }
            }
        }


        /// <summary>
        /// Removes the visual copy made by Teleport once its move ends; real items never get this
        /// type.
        /// </summary>
        public void OnEntityArrived(Entity e) {
            // destroy disappearing item (used for movement effect)
            if (e.type == "PortalDisappearingItem") {
                e.view.DestroyView();
                pool.DestroyEntity(e);
            }
        }


        /// <summary>
        /// Splits the visual move from the logical one. A throwaway entity holding a copy of the
        /// item's view tweens toward the entrance, while the real item jumps to the exit and is
        /// queued there.
        /// </summary>
        void Teleport(Entity e, Entity entrance, Entity exit) {

            // create disappearing item by copying the user entity
            var disappearingItem = pool.CreateEntity();
            disappearingItem.type = "PortalDisappearingItem";
            disappearingItem.layer = Layer.Item;
            disappearingItem.position = e.position;
            // The copied view points back at the copy, so the copy's move and arrival handling act
            // on the copy and not on the original item.
            disappearingItem.view = Obj.Create<EntityView>(e.view, boardView);
            disappearingItem.view.entity = disappearingItem;
            disappearingItem.view.UpdateView();

            // make disappearing item tween appear to fly in the direction of the entrance portal,
            // but without changing any state of the disappearing item entity
            disappearingItem.Move(disappearingItem.gridPosition, entrance.gridPosition, 0.12f);

            // teleport original item to the exit portal
            e.position = exit.position;

            // teleportation is considered the final move => set move.target
            e.move.target = exit.gridPosition;

            // teleportation causes actual displacement without movement, therefore update the view
            e.view.UpdateView();
            // Running animations on the original view are stopped so they do not continue from the
            // entrance-side position.
            e.view.StopAllAnimations();

            // add to spawn queue of exit portal to make it appear to fall outside
            exit.spawning.queue.Add(e);
        }


        /// <summary>
        /// A field counts as a portal when its id is positive. A "P" field whose configuration
        /// parses to 0 is therefore not treated as a portal.
        /// </summary>
        public static bool IsPortal(Entity field) {
            return field != null && field.portal.id > 0;
        }


        public static bool IsPortalEntrance(Entity field) {
            return IsPortal(field) && IsEntrance(field.portal.id);
        }


        public static bool IsPortalExit(Entity field) {
            return IsPortal(field) && IsExit(field.portal.id);
        }


        /// <summary>
        /// Odd positive ids are entrances and even positive ids are exits; 0 and negative ids are
        /// neither. For example, 5 is an entrance and pairs with exit 6.
        /// </summary>
        public static bool IsEntrance(int id) {
            return id > 0 && id % 2 == 1;
        }


        public static bool IsExit(int id) {

            return id > 0 && id % 2 == 0;
        }





        #region Level Editor
        [Inject] private LevelEditorViewConfig levelEditorViewConfig;
        [Inject] private BrushGroupPanel brushGroupPanel;
        [Inject] private BoardView boardView;
        [Inject] private LevelEditor levelEditor;
        [Inject] private Events events;

        const string PORTAL_BRUSH_GROUP = "Portals";
        /// <summary>
        /// Computed once from the first line renderer passed to BackgroundLineRenderer, then shared
        /// by all Portal instances for every later line.
        /// </summary>
        static Color? backgroundColor;

        /// <summary>
        /// The sorting layer the brush panel uses for the Field grid layer; portal connection lines
        /// are drawn on it.
        /// </summary>
        private int SortingLayerId {
            get {
                return brushGroupPanel.GetSortingLayerIdForGridLayer((int)Layer.Field);
            }
        }

        /// <summary>
        /// True when the brush group selected in the panel contains at least one PortalBrush. This
        /// decides whether exit lines are shown.
        /// </summary>
        private bool IsUsingPortalBrush {
            get {
                return brushGroupPanel.brushGroup != null && brushGroupPanel.brushGroup.brushes.Any(b => b is PortalBrush);
            }
        }


        /// <summary>
        /// Builds Grid.maxSize.x entrance/exit brush pairs with ids 2i+1 and 2i+2, so i = 0 gives
        /// ids 1 and 2 and i = 2 gives 5 and 6. Entrance and exit brushes alternate in the list,
        /// which Paint relies on when it advances to the next brush.
        /// </summary>
        public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups) {

            var brushes = new List<ABrush>();

            var entrancePortalSpriteRenderer = levelEditorViewConfig.portalEntrance.GetComponent<SpriteRenderer>();
            var exitPortalSpriteRenderer = levelEditorViewConfig.portalExit.GetComponent<SpriteRenderer>();

            for (int i = 0; i < Grid.maxSize.x; i++) {

                brushes.Add(new PortalBrush(i * 2 + 1, entrancePortalSpriteRenderer.sprite, entrancePortalSpriteRenderer.color, levelEditorViewConfig.portalEntrance));
                brushes.Add(new PortalBrush(i * 2 + 2, exitPortalSpriteRenderer.sprite, exitPortalSpriteRenderer.color, levelEditorViewConfig.portalExit));

            }

            brushGroups.Add(new BrushGroup(PORTAL_BRUSH_GROUP, levelEditorViewConfig.portalBrushGroupSprite, brushes));
        }


        /// <summary>
        /// Outside edit mode nothing changes. Otherwise every exit that has a view shows its line
        /// only while the selected group holds portal brushes.
        /// </summary>
        public void OnLevelEditorBrushGroupSelected(BrushGroup brushGroup) {

            if (!levelEditor.inEditMode) {
                return;
            }

            var lineRenderersActive = IsUsingPortalBrush;

            // Takes the first LineRenderer child of each exit view, including inactive ones; that
            // child is the connection line.
            var lineRenderers = pool.entities.Where(e => IsPortalExit(e) && e.view).Select(e => e.view.GetComponentsInChildren<LineRenderer>(true)[0]);

            foreach (var lineRenderer in lineRenderers) {
                lineRenderer.gameObject.SetActive(lineRenderersActive);
            }
        }


        public void OnLevelEditorInitField(Entity field) {

            if (IsPortal(field)) {

                // create portal entity
                var portalNumber = field.ParseConfiguration();
                var isEntrance = IsEntrance(field.portal.id);
                // Converts the id into the pair number shown on the view. Id 5 gives (5-1)/2+1 = 3
                // and id 6 gives (6-2)/2+1 = 3, so both ends display "3".
                var brushIndex = (portalNumber - (isEntrance ? 1 : 2)) / 2 + 1;
                var prefab = isEntrance ? levelEditorViewConfig.portalEntrance : levelEditorViewConfig.portalExit;
                field.view = Obj.Create<EntityView>(prefab, boardView, field.position);
                field.view.GetComponentInChildren<TextMeshPro>().text = brushIndex.ToString();
                field.view.entity = field;

                // If both portals are already in the level, reconnect
                var entrance = isEntrance ? field : pool.entities.Find(f => (IsPortal(f) && f.portal.id == field.portal.id - 1));
                var exit = !isEntrance ? field : pool.entities.Find(f => (IsPortal(f) && f.portal.id == field.portal.id + 1));
                if (entrance != null && exit != null) {
                    AssignPortalOtherAndDrawLine(entrance, exit);
                }
            }
        }


        /// <summary>
        /// Runs only in edit mode and uses the same positional pairing as OnLevelInitialized, but
        /// also draws each exit's line.
        /// </summary>
        public void OnLevelEditorLevelInitialized() {

            if (!Injector.Get<LevelEditor>().inEditMode) {
                return;
            }

            // collect all portals
            var portals = grid.fields.Flatten().Where(IsPortal).OrderBy(f => f.portal.id).ToArray();

            // connect portal entrances and exits with each other
            for (int i = 1; i < portals.Length; i += 2) {
                var entrance = portals[i - 1];
                var exit = portals[i];
                AssignPortalOtherAndDrawLine(entrance, exit);
            }
        }


        /// <summary>
        /// Replacing either end of a linked pair also removes the other end. This happens only
        /// while the two still point at each other and the partner is still in the pool.
        /// </summary>
        public void OnLevelEditorEntityReplaced(Entity old, Entity newEntity) {
            if (IsPortal(old)) {
                // delete connected portal if found
                if (old.portal.other != null && old.portal.other.portal.other == old && pool.entities.Contains(old.portal.other)) {

                    DeletePortal(old.portal.other, pool, events);
                }
            }
        }


        /// <summary>
        /// Static so PortalBrush can call it. It raises LevelEditorEntityReplaced with a null
        /// replacement, so other handlers see the removal like any replaced entity.
        /// </summary>
        private static void DeletePortal(Entity portal, Pool pool, Events events) {
            pool.DestroyEntity(portal);
            if (portal.view != null) {
                UnityEngine.Object.Destroy(portal.view.gameObject);
            }
            events.LevelEditorEntityReplaced(portal, null);
        }

        /**
		 * Connects both portals and computes and assigns the line renderer on the exit side.
		 */
        private void AssignPortalOtherAndDrawLine(Entity entrance, Entity exit) {

            entrance.portal.other = exit;
            exit.portal.other = entrance;


            // The line lives on the exit view and its points are relative to the exit (entrance
            // minus exit position). It is shown only while a portal brush group is selected.
            var lineRenderer = exit.view.GetComponentsInChildren<LineRenderer>(true)[0];
            PortalBrush.ComputeLineRendererPositions(lineRenderer, entrance.gridPosition - exit.gridPosition);
            BackgroundLineRenderer(lineRenderer, SortingLayerId, entrance.portal.id);
            lineRenderer.gameObject.SetActive(IsUsingPortalBrush);
        }


        /// <summary>
        /// Puts the line on the given sorting layer at the highest sorting order, then darkens it.
        /// The cached base color is the first renderer's start color minus 0.2 per channel, and
        /// each portal subtracts id/30 more. Id 3 therefore ends 0.3 below that original start
        /// color, and id 1 about 0.233 below. Start and end colors get the same value.
        /// </summary>
        public static void BackgroundLineRenderer(LineRenderer lineRenderer, int sortingLayer, int portalId) {

            lineRenderer.sortingLayerID = sortingLayer;
            lineRenderer.sortingOrder = int.MaxValue;
            if (backgroundColor == null) {
                var col = lineRenderer.startColor;
                col.r -= 0.2f;
                col.g -= 0.2f;
                col.b -= 0.2f;
                backgroundColor = col;
            }
            var backgroundCol = backgroundColor.Value;
            backgroundCol.r -= portalId / 30f;
            backgroundCol.g -= portalId / 30f;
            backgroundCol.b -= portalId / 30f;
            lineRenderer.startColor = lineRenderer.endColor = backgroundCol;
        }



        /// <summary>
        /// Level editor brush for one portal id. It paints a "P" field whose configuration is the
        /// id and keeps that id unique on the board. After an entrance is painted, it follows the
        /// next brush's preview to draw a live line back to the new entrance.
        /// </summary>
        public class PortalBrush : ABrush {
            [Inject] private BoardView boardView;
            [Inject] private Brushes brushes;
            [Inject] private BrushGroupPanel brushGroupPanel;

            private int index;

            /// <summary>
            /// index is the portal id; the brush name is extended with Entrance or Exit and the
            /// pair number computed as in OnLevelEditorInitField.
            /// </summary>
            public PortalBrush(int index, Sprite sprite, Color color, EntityView view) : base("Portal", sprite) {

                var isEntrance = IsEntrance(index);
                var brushIndex = (index - (isEntrance ? 1 : 2)) / 2 + 1;
                name += (isEntrance ? Entrance : Exit) + " " + brushIndex;
                this.index = index;
                this.color = color;
                // The preview is an inactive copy of the portal view, placed under the board and
                // labelled with the pair number.
                previewObject = Obj.CreateGameObject(view.gameObject, boardView.gameObject);
                previewObject.GetComponentInChildren<TextMeshPro>().text = brushIndex.ToString();
                previewObject.SetActive(false);

                brushComponents.Add(new BrushComponent(Layer.Field, "P", index.ToString(), false));

                brushComponents.Add(new FilterBrushComponent(FilterRule.Create(Layer.Cover, null, FilterRule.Type.Allowed)));
                brushComponents.Add(new FilterBrushComponent(FilterRule.Create(Layer.Item, null, FilterRule.Type.Allowed)));
            }


            /// <summary>
            /// After a successful paint, every other portal with the same id is deleted and the
            /// panel advances to the next brush. Because brushes alternate entrance and exit,
            /// painting entrance 3 selects exit 3.
            /// </summary>
            public override bool Paint(IntVector2 gridPosition) {
                if (base.Paint(gridPosition)) {

                    DeleteOtherPortalsOfSameConfiguration(index.ToString(), gridPosition);
                    brushGroupPanel.brushGroup.MoveNext();
                    brushGroupPanel.UpdateBrush();

                    // update line renderer when placing an entrance to external update
                    if (index % 2 == 1) {
                        var entrance = GetPortalsOfSameConfiguration(index.ToString()).FirstOrDefault();
                        entrance.view.StartCoroutine(UpdateLineRendererPositions(brushGroupPanel.brushGroup.CurrentBrush.previewObject));
                    }

                    return true;
                }
                return false;
            }

            /// <summary>
            /// Moves the preview's sprites and line onto the Cover sorting layer. Then, every frame
            /// while the entrance view exists and the same brush stays selected, it reads the
            /// preview line's board cell. When the preview is active and on a different cell, it
            /// redraws and shows the line from there to the entrance.
            /// </summary>
            IEnumerator UpdateLineRendererPositions(GameObject previewObject) {

                var entrance = GetPortalsOfSameConfiguration(index.ToString()).FirstOrDefault();

                if (entrance != null) {
                    var coverLayerId = brushGroupPanel.GetSortingLayerIdForGridLayer((int)Layer.Cover);
                    previewObject.GetComponentsInChildren<SpriteRenderer>(true).ForEach(sr => sr.sortingLayerID = coverLayerId);
                    var lineRenderer = previewObject.GetComponentsInChildren<LineRenderer>(true)[0];
                    lineRenderer.sortingLayerID = coverLayerId;

                    // Because tracking starts from the entrance's own cell, no line is drawn until
                    // the preview leaves that cell.
                    var exitPos = (Vector2)entrance.gridPosition;


                    var exitBrush = brushGroupPanel.brushGroup.CurrentBrush;
                    while (entrance.view && brushGroupPanel.brushGroup != null && brushGroupPanel.brushGroup.CurrentBrush == exitBrush) {
                        // The world position is converted to the board's local space and passed
                        // through IntVector2, so the line is recomputed only when the cell
                        // changes.
                        var newExitPos = (Vector2)(IntVector2)boardView.transform.InverseTransformPoint(lineRenderer.transform.position);
                        if (previewObject.activeSelf && exitPos != newExitPos) {
                            exitPos = newExitPos;
                            ComputeLineRendererPositions(lineRenderer, entrance.gridPosition - exitPos);
                            lineRenderer.gameObject.SetActive(true);
                        }
                        yield return null;
                    }
                }

            }

            /**
             * Compute positions of the LineRenderer based on exit position relative to entrance position.
             */
            public static void ComputeLineRendererPositions(LineRenderer lineRenderer, Vector2 pos) {

                // compute positions for exit portal
                // 6 positions are sufficient for all right angles
                lineRenderer.positionCount = 6;
                // Points are in the line renderer's local space, and pos is the entrance minus the
                // exit. For pos (2,1) the points are (2,0.5), (2,0.25), (1.5,0.25), (0.5,0.75),
                // (0,0.75), (0,0.5): down from the entrance, across, then into the exit from
                // above.
                lineRenderer.useWorldSpace = false;

                // if position to portal entrand is below
                var isBelow = pos.y < 0;

                pos.y -= 0.5f;
                lineRenderer.SetPosition(0, pos);
                pos.y -= 0.25f;
                lineRenderer.SetPosition(1, pos);

                // if portal position is vertical to entrance
                var signX = -Math.Sign(pos.x);
                // When the entrance is in the same column and below, the line steps out to x 0.5
                // and runs up beside the exit instead of through it. For pos (0,-3) the points are
                // (0,-3.5), (0,-3.75), (0.5,-3.75), (0.5,0.75), (0,0.75), (0,0.5).
                if (signX == 0 && isBelow) {
                    pos.x = 0.5f;
                    lineRenderer.SetPosition(2, pos);
                    pos.y = 0.75f;
                    lineRenderer.SetPosition(3, pos);
                }
                else {
                    // Otherwise the third point moves half a cell toward the exit, and the fourth
                    // sits at y 0.75, half a cell on the entrance's side of the exit's column.
                    pos.x += 0.5f * signX;
                    lineRenderer.SetPosition(2, pos);
                    pos.y = 0.75f;
                    pos.x = 0.5f * -signX;
                    lineRenderer.SetPosition(3, pos);
                }
                pos.x = 0;
                lineRenderer.SetPosition(4, pos);
                pos.y = 0.5f;
                lineRenderer.SetPosition(5, pos);
            }

            /// <summary>
            /// Matches portals by configuration string, so the id must be written in the same
            /// ToString form that the brush stores.
            /// </summary>
            IEnumerable<Entity> GetPortalsOfSameConfiguration(string indexAsString) {
                return pool.entities.Where(f => ((IsPortal(f) && f.configuration == indexAsString)));
            }


            void DeleteOtherPortalsOfSameConfiguration(string indexAsString, IntVector2 gridPosition) {
                // The cell just painted is spared; every other portal with the same id is removed
                // through DeletePortal.
                var otherPortals = GetPortalsOfSameConfiguration(indexAsString).Where(p => p.gridPosition != gridPosition).ToList();
                foreach (var portalEntity in otherPortals) {
                    DeletePortal(portalEntity, pool, events);
                }
            }
        }
        #endregion Level Editor


    }
}
