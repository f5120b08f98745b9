/*
 * Pairs a servant ID with the speech text ElectionLogic shows for that servant.
 */
using UnityEngine;
using AL;

public class ServantSpeechData
{
	public int idServant = 0;
	public string servantSpeech = string.Empty;

	public ServantSpeechData(int id, string speech) {
		idServant = id;
		servantSpeech = speech;
	}
}
