/*
 * Plays particle effects from prefabs, reusing finished instances instead of always creating new
 * ones. Both PlayFX overloads, the shotgun call and InitFX all go through InstantiateFX. It keeps
 * a list, per prefab, of the ParticleLifetime components it has created and restarts the first one
 * that reports IsDead; otherwise it instantiates a fresh copy and adds it to that list. Awake
 * publishes the component as the static Instance, but the pool dictionary only exists once Start
 * has run, so effects must not be requested before then. InitFX creates one instance of each
 * configured prefab up front, which later calls can reuse once it reports IsDead.
 */
using UnityEngine;
using System.Collections.Generic;

public class FXManager : MonoBehaviour 
{
	public static FXManager Instance;

	public Transform fxParent;
	public GameObject costumeCowboy;
	public GameObject costumeNinja;
	public GameObject endJump;
	public GameObject crash;
	public GameObject crashShield;
	public GameObject attackStartShotgun;

	public GameObject hitShotgunLocker;
	public GameObject hitKatanaLocker;
	public GameObject hitShotgunDartboard;
	public GameObject hitShotgunDoor;
	public GameObject hitKatanaLog;
	public GameObject hitKatanaDoor;


	public GameObject itemGoodPickup;
	public GameObject itemBadPickup;
	public GameObject foilPickup;
	public GameObject speedIncAura;
	public GameObject speedRedAura;
	public GameObject ghostAura;
	public GameObject resurrectAura;

	public GameObject slashKatana;
	public FadeMaterial slashFadeMaterial;
	public UVanimation slashUVanimation;
	GameObject shotgunFX;
	GameObject lockedAuraFX;

	/// <summary>
	/// Keyed by prefab. Each list holds every instance created from that prefab, finished or not,
	/// and gets a null entry when a prefab has no ParticleLifetime.
	/// </summary>
	private Dictionary<GameObject , List<ParticleLifetime>> fxDictionary;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		fxDictionary = new Dictionary<GameObject, List<ParticleLifetime>>();
	}

	public void PlayFX(GameObject prefab, Vector3 pos, Transform parent = null)
	{
		InstantiateFX(prefab, pos, Quaternion.identity, parent);
	}

	public void PlayFX(GameObject prefab ,Vector3 pos, Quaternion rot, Transform parent = null)
	{
		InstantiateFX(prefab, pos, rot, parent);
	}

	private GameObject InstantiateFX(GameObject prefab,Vector3 pos, Quaternion rot, Transform parent)
	{
		if(prefab == null)
		{
			return null; 
		}

		
		GameObject obj = null;
		ParticleLifetime particleLifetime = null;

		
		List<ParticleLifetime> list;
		// First pass searches this prefab's pool for an instance whose effect has finished,
		// skipping null entries.
		if(fxDictionary.TryGetValue(prefab, out list))
		{
			if(list != null)
			{
				for (int i = 0; i < list.Count; i++) 
				{
					if (list[i] != null && list[i].IsDead())
					{
						particleLifetime = list[i];
						obj = particleLifetime.gameObject;
						break;
					}
				}
			}
		}

		// With no reusable instance, a new one is created at pos and rot, parented to the given
		// transform or else fxParent, and registered in the pool.
		if (particleLifetime == null) 
		{
			obj = Instantiate (prefab, pos, rot) as GameObject;
			

			if (parent != null)
				obj.transform.parent = parent;
			else
				obj.transform.parent = fxParent;


			if (fxDictionary.TryGetValue (prefab, out list))
				fxDictionary [prefab].Add (obj.GetComponent<ParticleLifetime> ());
			else
			{
				list = new List<ParticleLifetime> ();
				list.Add (obj.GetComponent<ParticleLifetime> ());
				fxDictionary.Add (prefab, list);
			}
				
		} 
		else
		{
			// A reused instance is moved and restarted by ResetAndPlay under the given parent, or
			// fxParent when none is passed.
			if(parent != null)
				particleLifetime.ResetAndPlay(pos, rot, parent);
			else
				particleLifetime.ResetAndPlay(pos, rot, fxParent);
		}

		// Null only when prefab is null.
		return obj;
	}

	public void PlayShotgunFX(Vector3 pos, Quaternion rot, Transform parent)
	{
		// The object is kept so StopShotgunFX can hide it later; it stays null if
		// attackStartShotgun is unset.
		shotgunFX = InstantiateFX(attackStartShotgun, pos,rot, parent);
	}

    //This is done because the death sequence would sometimes make the shotgun fx go off
    public void StopShotgunFX()
    {
        if (shotgunFX != null)
            shotgunFX.SetActive(false);
    }

	/// <summary>
	/// The slash is one scene object rather than a pooled one: it is shown, its UV animation
	/// rewound, then its material fade started.
	/// </summary>
	public void PlaySlashFX()
	{
		slashKatana.SetActive(true);
		slashUVanimation.ResetUVAnimation();
		slashFadeMaterial.Fade();
	}

	public void InitFX(Transform parent)
	{
		// Each effect is created at the origin under parent to seed one pooled instance per
		// prefab; unset prefab fields are skipped by InstantiateFX.
		InstantiateFX(costumeCowboy, Vector3.zero, Quaternion.identity, parent); 
		InstantiateFX(costumeNinja, Vector3.zero, Quaternion.identity, parent);
		InstantiateFX(endJump, Vector3.zero , Quaternion.identity, parent);
		InstantiateFX(crash, Vector3.zero, Quaternion.identity, parent);
		InstantiateFX(crashShield, Vector3.zero, Quaternion.identity, parent);
		InstantiateFX(slashKatana, Vector3.zero, Quaternion.identity, parent);
		InstantiateFX(attackStartShotgun, Vector3.zero, Quaternion.identity, parent);
		InstantiateFX(hitShotgunLocker, Vector3.zero, Quaternion.identity, parent);
		InstantiateFX(hitKatanaLocker, Vector3.zero, Quaternion.identity, parent);
		InstantiateFX(hitShotgunDartboard, Vector3.zero, Quaternion.identity, parent);
		InstantiateFX(hitShotgunDoor, Vector3.zero, Quaternion.identity, parent);
		InstantiateFX(hitKatanaLog, Vector3.zero, Quaternion.identity, parent);
		InstantiateFX(hitKatanaDoor, Vector3.zero, Quaternion.identity, parent);

		InstantiateFX(itemGoodPickup, Vector3.zero, Quaternion.identity, parent);
		InstantiateFX(itemBadPickup, Vector3.zero, Quaternion.identity, parent);
		InstantiateFX(foilPickup, Vector3.zero, Quaternion.identity, parent);
		InstantiateFX(speedIncAura, Vector3.zero, Quaternion.identity, parent);
		InstantiateFX(speedRedAura, Vector3.zero, Quaternion.identity, parent);
		InstantiateFX(ghostAura, Vector3.zero, Quaternion.identity, parent);
		InstantiateFX(resurrectAura, Vector3.zero, Quaternion.identity, parent);
	}
}
