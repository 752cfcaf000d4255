// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: lifecycle (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) and coroutines run by PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		private GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }

		public Transform transform { get { return _gameObject?.transform; } }

		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

		internal void SetGameObject(GameObject go) { _gameObject = go; }

		internal virtual void ResetForCopy() { }

		public bool CompareTag(string t) { return _gameObject.CompareTag(t); }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }

		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }

		public bool TryGetComponent<T>(out T component) { return _gameObject.TryGetComponent(out component); }

		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }

		public void GetComponents<T>(List<T> results) { _gameObject.GetComponents(results); }

		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }

		public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }

		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { _gameObject.GetComponentsInChildren(includeInactive, results); }

		public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }

		public T[] GetComponentsInParent<T>() { return _gameObject.GetComponentsInParent<T>(); }

		public T[] GetComponentsInParent<T>(bool includeInactive) { return _gameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }

		public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }

		internal override void DestroyNow()
		{
			if (_destroyed) return;
			if (this is Transform && _gameObject != null && !_gameObject.Destroying) { _gameObject.DestroyNow(); return; }
			if (this is MonoBehaviour mb) mb.Teardown();
			_destroyed = true;
			_gameObject?.RemoveComponent(this);
		}
	}

	public class Behaviour : Component
	{
		private bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy)
				{
					if (value) mb.Activate();
					else mb.Deactivate();
				}
			}
		}

		public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken;
		internal bool _started;
		internal bool _onEnabled;
		internal readonly List<Coroutine> _coroutines = new List<Coroutine>();

		internal override void ResetForCopy()
		{
			_awoken = false;
			_started = false;
			_onEnabled = false;
			typeof(MonoBehaviour).GetField("_coroutines", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, new List<Coroutine>());
		}

		internal void Activate()
		{
			if (!_awoken)
			{
				_awoken = true;
				PlayerLoop.Call(this, "Awake");
				if (_destroyed || !gameObject.activeInHierarchy) return;
			}
			if (enabled && !_onEnabled)
			{
				_onEnabled = true;
				PlayerLoop.Call(this, "OnEnable");
			}
		}

		internal void Deactivate()
		{
			if (_onEnabled)
			{
				_onEnabled = false;
				StopAllCoroutines();
				PlayerLoop.Call(this, "OnDisable");
			}
		}

		internal void Teardown()
		{
			Deactivate();
			StopAllCoroutines();
			if (_awoken) PlayerLoop.Call(this, "OnDestroy");
			PlayerLoop.Unregister(this);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (gameObject == null || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine(this, routine);
			_coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine == null) return;
			routine.Stop();
			_coroutines.Remove(routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in _coroutines.ToArray())
			{
				if (c.Routine == routine) StopCoroutine(c);
			}
		}

		/// <summary>
		/// Does nothing here, where Unity stops the coroutines started on this behaviour under that
		/// method name.
		/// </summary>
		public void StopCoroutine(string methodName) { }

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in _coroutines.ToArray()) c.Stop();
			_coroutines.Clear();
		}

		public void Invoke(string methodName, float time)
		{
			PlayerLoop.After(time, () => { if (Alive(this)) PlayerLoop.Call(this, methodName); });
		}

		/// <summary>Calls the method after time seconds, then every repeatRate seconds while the component lives.</summary>
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			PlayerLoop.After(time, () =>
			{
				if (!Alive(this)) return;
				PlayerLoop.Call(this, methodName);
				InvokeRepeating(methodName, repeatRate, repeatRate);
			});
		}

		public static void print(object message) { Debug.Log(message); }
	}
}
