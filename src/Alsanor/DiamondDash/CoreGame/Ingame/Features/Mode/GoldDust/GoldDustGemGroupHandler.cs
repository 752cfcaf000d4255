/*
 * Removes and scores valid gem groups in the CollectGoldDust mode using
 * GoldDustGemGroupCalculator, and launches a pooled flying gold dust effect toward the score UI
 * for each hit. OnPostInit must run before any input or hit arrives, because it creates both the
 * calculator and the pool.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.Ingame.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.MagicFire;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Utils;
using PuzzleCore;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Mode.GoldDust
{
	// ReSharper disable once ClassNeverInstantiated.Global
	public class GoldDustGemGroupHandler : Feature
    {
		[Inject] private GemGroupController _gemGroupController;
		[Inject] private ScoreSystem _scoreSystem;
		[Inject] private LevelConfigModel _levelConfig;
		[Inject] private BoardView _boardView;
		[Inject] private ScoreViewHandler _scoreViewHandler;
		[Inject] private MagicFiremodeSystem _firemodeSystem;
		[Inject] private Grid       _grid;

		private IScoreCalculator _calculator;
		private DynamicAssetPool _assetPool;
		private readonly AssetProxy<FlyingComponentEffect> _goldDustPrefab = PrefabLoader.LoadLater<FlyingComponentEffect>("GoldDust");

		public void OnPostInit()
		{
			_calculator = _scoreSystem.CreateCalculator<GoldDustGemGroupCalculator>();
			_assetPool = new DynamicAssetPool(_boardView.gameObject, 15);
		}

        [Priority(2)]
        public bool OnProcessGemGroupInput(Entity item, GemGroup group, out HashSet<Entity> additionalGems)
		{
			if (_levelConfig.MetagameConfiguration.Mode == GameMode.CollectGoldDust && group.IsValid())
			{
				if (_firemodeSystem.IsActive)
				{
					// In fire mode the neighbouring gems found by BoardAccessor are removed with
					// the group, using the explosion effect, and the score counts the whole
					// combined array.
					var sameColorBigNeighborhood = BoardAccessor.GetNeighbourGemsOfGemGroup(_grid, group, false);
					var items = GemGroupController.CreateEntityArrayByCombineWithHashList(group, sameColorBigNeighborhood);
					additionalGems = sameColorBigNeighborhood;

					_gemGroupController.RemoveGemsFromBoard(items, GemDestroyEffectType.FireModeExplosion);
					_scoreSystem.UpdateScore(items.Length, _calculator);
				}
				else
				{
					// When fire mode is available, MagicFiremodeSystem plays the click sounds, so
					// this plain click plays only in levels without fire mode.
					if (!_firemodeSystem.IsAvailable)
					{
						AudioManager.Play(AudioManager.AvailableSounds.GemClick);
					}

					additionalGems = new HashSet<Entity>();

					_gemGroupController.RemoveGemGroupFromBoard(group, GemDestroyEffectType.Default);
					_scoreSystem.UpdateScore(group.Items.Length, _calculator);
				}

				// True marks the group as handled, and additionalGems holds any extra gems that
				// were removed.
				return true;
			}

			// Other modes and invalid groups return false with an empty set, so additionalGems is
			// not null on return.
			additionalGems = new HashSet<Entity>();

			return false;
		}

		public void OnHit(Entity subject, Match match) 
		{
			if (_levelConfig.MetagameConfiguration.Mode == GameMode.CollectGoldDust)
			{
				var goldDust = _assetPool.CreateAssetFromPool(_goldDustPrefab);
				var goldDustStartPos = _boardView.transform.TransformPoint(subject.gridPosition);
				// The finished handler hands the effect back to the pool once its flight ends.
				goldDust.OnEffectFinishedHandler = ReleaseEffectView;
				goldDust.Init(goldDustStartPos, _scoreViewHandler.UiFocusPosition);
				goldDust.Run();
			}
		}

		private void ReleaseEffectView(GameObject viewObject, FlyingComponentEffect view)
		{
			_assetPool.Release(view);
		}
    }
}
