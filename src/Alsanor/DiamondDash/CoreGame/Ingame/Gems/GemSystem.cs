/*
 * Finds clusters of touching, same-coloured, resting gems on the grid with a recursive flood fill,
 * and keeps the clusters of at least three gems in GemGroups, keyed by group id.
 * UpdateGemGroupList first runs Validate to drop or replace existing groups, reporting through the
 * optional callbacks. It then scans the grid for cells not yet grouped and adds new valid groups.
 * Every public Assemble method clears and refills the shared _assembledGroup set before wrapping
 * it in a GemGroup, so assembly calls must not overlap.
 */
using System.Collections.Generic;
using PuzzleCore;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Gems {
  public class GemSystem : Model {
    public delegate void AlteredGemGroup(GemGroup previous, GemGroup current);

    public delegate void RemovedGemGroup(GemGroup group);

    /// <summary>
    /// AssembleValidGemGroup returns null for fewer connected gems than this; for example, two
    /// touching reds give null.
    /// </summary>
    public const int ValidMinNumGems = 3;

    public const int MinSizeBigGemGroup = 8;

    public const int MinSizeMidGemGroup = 4;

    [Inject]
    private Grid _grid;

    /// <summary>
    /// Items already put into a group during the current UpdateGemGroupList scan, so later cells of
    /// the same cluster are skipped; it is emptied when the scan ends.
    /// </summary>
    private HashSet<Entity> _reminder;

    /// <summary>
    /// Scratch set reused by every assembly; each public Assemble method clears it first.
    /// </summary>
    private HashSet<Entity> _assembledGroup;

    /// <summary>
    /// Snapshot of the GemGroups keys, so Validate can add and remove dictionary entries while
    /// walking them; changing a Dictionary inside a foreach over it throws.
    /// </summary>
    private List<string> _groupKeyList;

    public GemSystem() {
      _reminder = new HashSet<Entity>();
      _assembledGroup = new HashSet<Entity>();
      _groupKeyList = new List<string>();

      GemGroups = new Dictionary<string, GemGroup>();
    }

    public Dictionary<string, GemGroup> GemGroups { get; private set; }

    /// <summary>
    /// Builds groups only when the dictionary is empty; a non-empty dictionary is returned as it
    /// is, without revalidation.
    /// </summary>
    public Dictionary<string, GemGroup> GetOrCreateGemGroups(RemovedGemGroup removedGemGroup = null, AlteredGemGroup alteredGemGroup = null) {
      if (GemGroups == null || GemGroups.Count == 0) {
        UpdateGemGroupList(removedGemGroup, alteredGemGroup);
      }

      return GemGroups;
    }

    /// <summary>
    /// Linear search over all groups that returns the first group containing the entity.
    /// </summary>
    public bool IsPartOfGemGroup(Entity entity, out GemGroup group) {
      foreach (var pair in GemGroups) {
        if (pair.Value.Contains(entity)) {
          group = pair.Value;
          return true;
        }
      }

      group = null;
      return false;
    }

    public bool IsPartOfGemGroup(Entity entity) {
      foreach (var g in GemGroups) {
        if (g.Value.Contains(entity)) {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// A non-gem or moving item yields a group holding only that item; maxItems 0 means no size
    /// limit.
    /// </summary>
    public GemGroup AssembleGemGroup(Entity item, int maxItems = 0) {
      _assembledGroup.Clear();

      if (item.type == "Gem" && !item.move.active) {
        AssembleGemGroup(item.gridPosition.x, item.gridPosition.y, item.color, _assembledGroup, maxItems);
      } else {
        _assembledGroup.Add(item);
      }

      return new GemGroup(_assembledGroup);
    }

    /// <summary>
    /// Returns null for a non-gem or moving item, or when the flood fill finds fewer than
    /// ValidMinNumGems gems.
    /// </summary>
    public GemGroup AssembleValidGemGroup(Entity item, int maxItems = 0) {
      _assembledGroup.Clear();

      if (item.type == "Gem" && !item.move.active) {
        AssembleGemGroup(item.gridPosition.x, item.gridPosition.y, item.color, _assembledGroup, maxItems);
      } else {
        return null;
      }

      if (_assembledGroup.Count < ValidMinNumGems) {
        return null;
      }

      return new GemGroup(_assembledGroup);
    }

    /// <summary>
    /// The fill is unlimited, so the match must be exact: a five-gem cluster asked for size 4 gives
    /// null.
    /// </summary>
    public GemGroup AssembleGemGroupWithSize(Entity item, int size) {
      _assembledGroup.Clear();

      if (item.type == "Gem" && !item.move.active) {
        AssembleGemGroup(item.gridPosition.x, item.gridPosition.y, item.color, _assembledGroup, 0);
      } else {
        return null;
      }

      if (_assembledGroup.Count != size) {
        return null;
      }

      return new GemGroup(_assembledGroup);
    }

    /// <summary>
    /// Validate runs first so that items in surviving groups are skipped by IsPartOfGemGroup in the
    /// scan below.
    /// </summary>
    public void UpdateGemGroupList(RemovedGemGroup removedGemGroup = null, AlteredGemGroup alteredGemGroup = null) {
      Validate(removedGemGroup, alteredGemGroup);

      // Start cells stop one row short of size.y, so with a height of 8 only rows 0 to 6 start a
      // fill; row 7 can still be reached through the fill's upward step.
      for (var y = 0; y < (_grid.size.y - 1); y++) {
        for (var x = 0; x < _grid.size.x; x++) {
          var item = _grid.GetItem(x, y);

          // Skips empty cells, items grouped earlier in this scan, and items already in a stored
          // group.
          if (item == null || _reminder.Contains(item) || IsPartOfGemGroup(item)) {
            continue;
          }

          item.IsGroupItem = false;
          var itemGroup = AssembleValidGemGroup(item);
          // The ContainsKey check stops Dictionary.Add from throwing on a duplicate id.
          if (itemGroup != null && itemGroup.IsValid() && !GemGroups.ContainsKey(itemGroup.Id)) {
            GemGroups.Add(itemGroup.Id, itemGroup);

            for (int i = 0; i < itemGroup.Size(); i++) {
              if (!_reminder.Contains(itemGroup.Items[i])) {
                _reminder.Add(itemGroup.Items[i]);
              }
            }
          }
        }
      }

      // Emptied so the next scan starts without stale marks.
      _reminder.Clear();
    }

    /*
     * Validates the existing Gem groups for the grid. {removedGemGroup} and {alteredGemGroup} are
     * delegates to which their respective parameter of a removed/altered GemGroup is passed.
     */
    private void Validate(RemovedGemGroup removedGemGroup, AlteredGemGroup alteredGemGroup) {
      _groupKeyList.Clear();
      _groupKeyList.AddRange(GemGroups.Keys);
      for (var i = 0; i < _groupKeyList.Count; i++) {
        var gemGroup = GemGroups[_groupKeyList[i]];
        // Only the first item is checked; a group whose first item is still moving is left alone
        // until it settles.
        if (!gemGroup.Items[0].move.active) {
          // Reassembled from the same starting gem to see what the cluster looks like now.
          var analyzedGemGroup = AssembleGemGroup(gemGroup.Items[0]);
          if (!analyzedGemGroup.IsValid()) {
            if (removedGemGroup != null) {
              removedGemGroup.Invoke(gemGroup);
            }

            GemGroups.Remove(_groupKeyList[i]);
          } else if ((gemGroup.Items.Length < analyzedGemGroup.Items.Length) || gemGroup.Id != analyzedGemGroup.Id) {
            if (!GemGroups.ContainsKey(analyzedGemGroup.Id)) {
              GemGroups.Add(analyzedGemGroup.Id, analyzedGemGroup);
            }

            if (alteredGemGroup != null) {
              alteredGemGroup.Invoke(gemGroup, analyzedGemGroup);
            }

            GemGroups.Remove(_groupKeyList[i]);
          }
        }
      }
    }

    private void AssembleGemGroup(IntVector2 position, EntityColor color, HashSet<Entity> group, int maxItems) {
      AssembleGemGroup(position.x, position.y, color, group, maxItems);
    }

    /// <summary>
    /// Depth-first, four-neighbour fill. The maxItems check comes before any add, so a limit of 3
    /// stops the fill at 3 items. The Contains test stops the fill from revisiting a cell, and
    /// recursion depth grows with the cluster size.
    /// </summary>
    private void AssembleGemGroup(int x, int y, EntityColor color, HashSet<Entity> group, int maxItems) {
      if (maxItems > 0 && maxItems <= group.Count) {
        return;
      }

      var item = _grid.GetItem(x, y);
      if (item != null && item.type == "Gem" && !item.move.active && item.color == color && !group.Contains(item)) {
        group.Add(item);
        // Each bounds check keeps the neighbour coordinates inside the grid before recursing.
        if (x > 0) {
          AssembleGemGroup(x - 1, y, color, group, maxItems);
        }

        if (x < _grid.size.x - 1) {
          AssembleGemGroup(x + 1, y, color, group, maxItems);
        }

        if (y > 0) {
          AssembleGemGroup(x, y - 1, color, group, maxItems);
        }

        if (y < _grid.size.y - 1) {
          AssembleGemGroup(x, y + 1, color, group, maxItems);
        }
      }
    }

  }
}
