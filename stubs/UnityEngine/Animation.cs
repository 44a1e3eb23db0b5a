// Stand-in for UnityEngine (Unity 4 API): legacy Animation. Nothing is drawn; clip states keep
// time. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2,
	}

	public sealed class AnimationState
	{
		internal bool loop;
		internal bool playing;

		internal AnimationState(string name, float length, bool loop)
		{
			this.name = name;
			this.length = length;
			this.loop = loop;
		}

		public string name { get; private set; }
		public float length { get; internal set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }

		internal AnimationState Copy() => (AnimationState)MemberwiseClone();
	}

	// One state per clip name. A name the host did not add gets a blank clip of 1 s that plays
	// once. Cross-fades switch at once. Playing states advance by speed x deltaTime each frame
	// (after the coroutines, before LateUpdate) while the component is enabled and its object
	// active; a clip that does not loop stops and rewinds at its end (at its start when speed < 0).
	public sealed class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState>();
		AnimationState queued;

		public AnimationState this[string name] => State(name);

		// Host side: adds (or redefines) a clip. The first clip is the default one for Play().
		public void AddClip(string name, float length, bool loop)
		{
			AnimationState s = Find(name);
			if (s == null)
			{
				states.Add(new AnimationState(name, length, loop));
			}
			else
			{
				s.length = length;
				s.loop = loop;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states)
				{
					if (s.playing)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = Find(name);
			return s != null && s.playing;
		}

		public bool Play() => states.Count > 0 && Play(states[0].name);

		// Stops (and rewinds) the others; the clip plays on from its current time.
		public bool Play(string name)
		{
			AnimationState target = State(name);
			foreach (AnimationState s in states)
			{
				if (s != target)
				{
					Rewind(s);
				}
			}
			queued = null;
			target.playing = true;
			return true;
		}

		public void CrossFade(string name)
		{
			Play(name);
		}

		public void CrossFade(string name, float fadeLength)
		{
			Play(name);
		}

		// CompleteOthers: the clip starts when nothing else plays any more.
		public AnimationState CrossFadeQueued(string name, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers)
		{
			AnimationState s = State(name);
			if (queue == QueueMode.PlayNow || !isPlaying)
			{
				Play(name);
			}
			else
			{
				queued = s;
			}
			return s;
		}

		public void Stop()
		{
			foreach (AnimationState s in states)
			{
				Rewind(s);
			}
			queued = null;
		}

		public void Stop(string name)
		{
			AnimationState s = Find(name);
			if (s != null)
			{
				Rewind(s);
			}
		}

		public void Sample()
		{
		}

		internal void Advance(float deltaTime)
		{
			foreach (AnimationState s in states)
			{
				if (!s.playing)
				{
					continue;
				}
				s.time += s.speed * deltaTime;
				if (!s.loop && ((s.speed > 0f && s.time >= s.length) || (s.speed < 0f && s.time <= 0f)))
				{
					Rewind(s);
				}
			}
			if (queued != null && !isPlaying)
			{
				AnimationState next = queued;
				queued = null;
				next.playing = true;
			}
		}

		static void Rewind(AnimationState s)
		{
			s.playing = false;
			s.time = 0f;
		}

		AnimationState Find(string name)
		{
			foreach (AnimationState s in states)
			{
				if (s.name == name)
				{
					return s;
				}
			}
			return null;
		}

		AnimationState State(string name)
		{
			AnimationState s = Find(name);
			if (s == null)
			{
				s = new AnimationState(name, 1f, false);
				states.Add(s);
			}
			return s;
		}

		internal override void OnCloned()
		{
			var copies = new List<AnimationState>();
			foreach (AnimationState s in states)
			{
				AnimationState c = s.Copy();
				copies.Add(c);
				if (s == queued)
				{
					queued = c;
				}
			}
			states = copies;
		}
	}
}
