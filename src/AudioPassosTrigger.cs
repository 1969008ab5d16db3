/*
 * Holds an inspector-assigned list of audio clips.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioPassosTrigger : MonoBehaviour {
	public List<AudioClip> passosAudio;
}
