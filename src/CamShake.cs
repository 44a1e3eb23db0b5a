using UnityEngine;

/// <summary>
/// Shakes the object it sits on by randomizing its local position and rotation around the pose
/// captured when the shake started.
/// </summary>
public class CamShake: MonoBehaviour
{
	public static CamShake Instance;

	private Vector3 originPosition;
	private Quaternion originRotation;
	private float shake_decay;
	private float shake_intensity;
	private float shake_duration;
	
	#region Unity Methods
	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Runs in LateUpdate so the offset is applied after other scripts have moved the object this
	/// frame.
	/// </summary>
	void LateUpdate()
	{
		if (shake_intensity > 0)
		{
			transform.localPosition = originPosition + UnityEngine.Random.insideUnitSphere * shake_intensity;
			// Adds noise straight into the quaternion components without normalizing. At intensity
			// 1, each component can drift by up to 0.2.
			transform.rotation = new Quaternion(
			originRotation.x + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .2f,
			originRotation.y + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .2f,
			originRotation.z + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .2f,
			originRotation.w + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .2f);
			
			// Intensity decays only once the duration has run out, so a continuous shake holds
			// full strength for its duration and then fades.
			if (shake_duration <= 0)
			{
				shake_intensity -= shake_decay * Time.deltaTime;
			}
			// Once the shake has died out, the pose it started from is put back.
			if (shake_intensity <= 0)
			{
				transform.localPosition = originPosition;
				transform.rotation = originRotation;
			}
			
			if (shake_duration > 0)
			{
				shake_duration -= Time.deltaTime;
			}
		}
	}
	#endregion
	
	#region Public Methods
	/// <summary>
	/// A one-shot shake: duration is zero, so decay starts on the next frame. A shake already
	/// running keeps the pose it started from.
	/// </summary>
	public void Shake(float intensity, float decay)
	{
		if (shake_intensity <= 0)
		{
			originPosition = transform.localPosition;
			originRotation = transform.rotation;
		}
		shake_intensity = intensity;
		shake_decay = decay;
		shake_duration = 0;
	}

	/// <summary>
	/// Decay must be positive or the shake never ends.
	/// </summary>
	public void ShakeContinuous(float intensity, float duration, float decay)
	{
		if (shake_intensity <= 0)
		{
			originPosition = transform.localPosition;
			originRotation = transform.rotation;
		}
		shake_intensity = intensity;
		shake_duration = duration;
		shake_decay = decay;
	}
	#endregion
}
