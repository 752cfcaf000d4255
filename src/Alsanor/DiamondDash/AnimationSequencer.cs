using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.DiamondDash
{
	/// <summary>
	/// Extension for Legacy animations.
	/// Automatically sequences arbitriary animation clips together in the order they are defined.
	/// </summary>
	[RequireComponent(typeof(Animation))]
	public class AnimationSequencer : MonoBehaviour
	{
		Animation anim;
		List<string>animNames;
		bool _started;
			
		void Start()
		{
			animNames = new List<string>();
			anim = GetComponent<Animation>();

			// The component's clip order here becomes the play order.
			foreach (AnimationState animationState in anim)
			{
				animNames.Add(animationState.name);
			}

			//Setup for first animation so that immediately shows first position
			InitialAnimatiomSetup();
			// Unity calls OnEnable before Start on the first enable. This flag keeps that first
			// Play from running before the names are collected.
			_started = true;

			Play();
		}

		void OnEnable()
		{
			Play();
		}

		void Play()
		{
			if (!_started) return;

			//Prevent multiple animations from playing iff this is called externally
			while (anim.isPlaying)
				anim.Stop();

			foreach (string animName in animNames)
			{
				// Each queued clip waits until the ones before it finish.
				anim.PlayQueued(animName);
			}
		}

		void InitialAnimatiomSetup()
		{
			// With no clips on the component, indexing animNames[0] throws.
			AnimationState animState = anim[animNames[0]];
			animState.enabled = true;
			animState.weight = 1;
			animState.normalizedTime = 0;
			// Sample applies frame 0 of the first clip. Disabling the state afterwards stops it
			// from playing by itself.
			anim.Sample();
			animState.enabled = false;
		}
	}
}
