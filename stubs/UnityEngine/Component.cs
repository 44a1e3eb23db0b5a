// Stand-in for UnityEngine (Unity 4 API): components and behaviours. Not Unity's code.

namespace UnityEngine
{
	public class Component : Object
	{
		GameObject owner;
		internal long serial;
		// Engine bookkeeping: Awake sent, Start sent, OnEnable sent (and no OnDisable since).
		internal bool awoken;
		internal bool started;
		internal bool enabledSent;
		// Whether the object was active in hierarchy when the engine last looked.
		internal bool wasLive;

		public GameObject gameObject => owner;

		public Transform transform => owner.transform;

		public override string name
		{
			get => owner != null ? owner.name : base.name;
			set
			{
				if (owner != null)
				{
					owner.name = value;
				}
				else
				{
					base.name = value;
				}
			}
		}

		// Legacy shortcut: the first collider on the same object.
		public Collider collider => owner.GetComponent<Collider>();

		public T GetComponent<T>() => owner.GetComponent<T>();

		public bool CompareTag(string tag) => owner.tag == tag;

		// The object came into the running scene or left it.
		internal virtual void OnLiveChanged(bool live)
		{
		}

		internal void Attach(GameObject go)
		{
			owner = go;
			serial = Engine.NextSerial();
			awoken = false;
			started = false;
			enabledSent = false;
			wasLive = false;
			destroyed = false;
			go.components.Add(this);
			Engine.Register(this);
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		// Turning a script on or off sends OnEnable / OnDisable when its object is active.
		public bool enabled
		{
			get => isEnabled;
			set
			{
				if (isEnabled == value)
				{
					return;
				}
				isEnabled = value;
				Engine.RefreshComponent(this);
			}
		}
	}
}
