// Stand-in for the Unity engine (animator): not the real UnityEngine, a plain replacement so the game's scripts run.
// It keeps parameters and the state last played on each layer; the host plays what the game's controller would.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly Dictionary<int, string> states = new Dictionary<int, string>();
		public float speed = 1;
		public RuntimeAnimatorController runtimeAnimatorController = new RuntimeAnimatorController();

		T Get<T>(string name) => parameters.TryGetValue(name, out object v) && v is T t ? t : default;
		public bool GetBool(string name) => Get<bool>(name);
		public void SetBool(string name, bool value) => parameters[name] = value;
		public float GetFloat(string name) => Get<float>(name);
		public void SetFloat(string name, float value) => parameters[name] = value;
		// A trigger stays set until ResetTrigger (or until the host consumes it); GetBool reads it, as in Unity.
		public void SetTrigger(string name) => parameters[name] = true;
		public void ResetTrigger(string name) => parameters[name] = false;

		/// <summary>
		/// The state is set at once here; Unity applies Play at the next animator update.
		/// </summary>
		public void Play(string stateName, int layer) => states[layer] = stateName;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(states.TryGetValue(layerIndex, out string s) ? s : null);
	}

	public struct AnimatorStateInfo
	{
		readonly string state;
		internal AnimatorStateInfo(string state) { this.state = state; }
		// "State" or "Layer.State", as Unity accepts.
		public bool IsName(string name) => state != null && (name == state || name.EndsWith("." + state));
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0]; // the scene sets them
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}
}
