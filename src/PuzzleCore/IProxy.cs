/*
 * Defines an asset proxy that describes an asset by id, extension and bundle name, reports its
 * type, key and loading completion, and stores the loaded Object.
 */
using System;
using UnityEngine;

namespace PuzzleCore
{
	public interface IProxy
	{
		Type type { get; }
		string assetId { get; set; }
		string extension { get; set; }
		string assetBundleName { get; set; }
		bool ignoreAssetNotFound { get; set; }
		string key { get; }
		bool finishedLoading { get; }

		void SetAsset(UnityEngine.Object asset);
		UnityEngine.Object GetAsset();
	}
}
