/*
 * Holds helpers for dialogue events. PlayDialogueEvent shows an event once unless it is already
 * recorded as played. GenerateEvent registers events through DialogueManager with one fixed first
 * argument. GenerateDialogueEvents creates the two shared static dictionaries on demand.
 */
using DiskCardGame;
using InscryptionAPI.Dialogue;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace MelnoTro
{
	public static class DialogueEventGenerator
	{
		public static IEnumerator PlayDialogueEvent(string name, float waitFor = 0.2f)
		{
			// Already-played events do nothing. In a Part 2 save the text is skipped, but the wait
			// still runs.
			if (!DialogueEventsData.EventIsPlayed(name))
			{
				if (!SaveManager.SaveFile.IsPart2)
					yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(name, TextDisplayer.MessageAdvanceMode.Input);
				yield return new WaitForSeconds(waitFor);
			}
			yield break;
		}

		public static void GenerateEvent(string name, List<CustomLine> mainLines, List<List<CustomLine>> repeatLines = null)
		{
			DialogueManager.GenerateEvent("Belvavo", name, mainLines, repeatLines);
		}

		/// <summary>
		/// Each dictionary is created only when null, so repeated calls keep existing entries.
		/// </summary>
		public static void GenerateDialogueEvents()
		{
			if (DialogueEvents == null)
				DialogueEvents = new Dictionary<string, List<CustomLine>>();
			if (RepeatDialogueEvents == null)
				RepeatDialogueEvents = new Dictionary<string, List<List<CustomLine>>>();
		}

		public static Dictionary<string, List<CustomLine>> DialogueEvents { get; internal set; }
		public static Dictionary<string, List<List<CustomLine>>> RepeatDialogueEvents { get; internal set; }
	}
}
