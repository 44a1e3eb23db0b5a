/*
 * Two serializable enums whose explicit values keep stored numbers meaningful if members are
 * reordered.
 */
using UnityEngine;

[System.Serializable]
public enum AudioPickSubItemMode
{
	Disabled = 0,
	Random = 1,
	RandomNotSameTwice = 2,
	Sequence = 3,
	SequenceWithRandomStart = 4,
	AllSimultaneously = 5,
	TwoSimultaneously = 6,
	StartLoopSequenceWithFirst = 7
};

[System.Serializable]
public enum AudioSubItemType
{
	Clip = 0,
	Item = 1
};
