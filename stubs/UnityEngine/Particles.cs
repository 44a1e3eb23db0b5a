// Stand-in for UnityEngine (Unity 4 API): particle systems, state only. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	// Plays each time its object comes into the running scene (play on awake) and on Play().
	// Alive while playing and either looping or younger (in scaled time) than duration.
	public sealed class ParticleSystem : Component
	{
		bool playing;
		double startTime;

		public float emissionRate { get; set; } = 10f;

		// Host side (read-only in Unity).
		public float duration { get; set; } = 1f;
		public bool loop { get; set; }

		// Child systems play and stop with their parent, as in Unity. Inactive ones stay off.
		public void Play()
		{
			foreach (ParticleSystem ps in Family())
			{
				ps.playing = ps.gameObject.activeInHierarchy;
				ps.startTime = Time.now;
			}
		}

		public void Stop()
		{
			foreach (ParticleSystem ps in Family())
			{
				ps.playing = false;
			}
		}

		public bool IsAlive(bool withChildren = true)
		{
			if (!withChildren)
			{
				return playing && (loop || Time.now - startTime < duration);
			}
			foreach (ParticleSystem ps in Family())
			{
				if (ps.IsAlive(false))
				{
					return true;
				}
			}
			return false;
		}

		// This system and those on descendant objects.
		List<ParticleSystem> Family()
		{
			var list = new List<ParticleSystem>();
			Gather(transform, list);
			return list;
		}

		static void Gather(Transform t, List<ParticleSystem> list)
		{
			foreach (Component c in t.gameObject.components)
			{
				if (c is ParticleSystem ps && !ps.destroyed)
				{
					list.Add(ps);
				}
			}
			for (int i = 0; i < t.childCount; i++)
			{
				Gather(t.GetChildAt(i), list);
			}
		}

		internal override void OnLiveChanged(bool live)
		{
			playing = live;
			startTime = Time.now;
		}
	}

	// Legacy emitter: state only; counts the bursts emitted since the last clear (for the host).
	public class ParticleEmitter : Component
	{
		internal int bursts;

		public bool emit { get; set; } = true;
		public float minEmission { get; set; } = 50f;
		public float maxEmission { get; set; } = 50f;

		public void Emit()
		{
			bursts++;
		}

		public void ClearParticles()
		{
			bursts = 0;
		}
	}
}
