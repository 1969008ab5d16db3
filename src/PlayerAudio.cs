using System.Collections.Generic;
using UnityEngine;

//Sons do player: efeitos e passos (a fonte deve estar em SoundController.sourceSFX para seguir o volume de sfx)
public class PlayerAudio : MonoBehaviour {
	public AudioSource source;
	//indice: SoundController.SoundEffects (0 entraLivro, 1 saiLivro), 4 pulo da Clarice
	public List<AudioClip> efeitos;
	public List<AudioClip> passosPadrao;
	public List<AudioClip> passos;
	public float tempoPasso = 0.35f;

	float timerPasso;
	int passoAtual;

	void Awake()
	{
		if (!source)
			source = GetComponent<AudioSource>();
		if (passos == null || passos.Count == 0)
			passos = passosPadrao;
	}

	public void PlayEffect(int i)
	{
		source.PlayOneShot(efeitos[i]);
	}

	public void PlayEffect(SoundController.SoundEffects effect)
	{
		PlayEffect((int)effect);
	}

	//chamado todo frame pelo PlayerController
	public void Passos(bool moving)
	{
		if (!moving || passos == null || passos.Count == 0)
		{
			timerPasso = 0;
			return;
		}

		timerPasso -= Time.deltaTime;
		if (timerPasso <= 0)
		{
			passoAtual = (passoAtual + 1) % passos.Count;
			source.PlayOneShot(passos[passoAtual]);
			timerPasso = tempoPasso;
		}
	}
}
