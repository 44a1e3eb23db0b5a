// Stand-in for NGUI's UIPlaySound: a component whose enabled flag (from Behaviour) is all the scripts use. Not NGUI's code.
using UnityEngine;

public class UIPlaySound : MonoBehaviour
{
}
