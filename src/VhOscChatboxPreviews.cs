/*
 * Shows the current chatbox message, tinted by a shared color, and the pending one from
 * VhOscMenuUI in two Text fields, redrawing both once a real second while the object is active.
 * The static methods go through Instance, which finds and caches the component even on inactive
 * objects, so one must exist in the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VH
{
	public class VhOscChatboxPreviews : MonoBehaviour
	{
		private static VhOscChatboxPreviews instance_;
		public static VhOscChatboxPreviews Instance
		{
			get
			{
				if (instance_ == null)
				{
					instance_ = FindAnyObjectByType<VhOscChatboxPreviews>(FindObjectsInactive.Include);
				}

				return instance_;
			}
		}

		[SerializeField]
		private Text currentMsgText;

		[SerializeField]
		private Text newMsgText;

		private static string colorCode = "#808080";

		private const float msgLoopTime = 1f;

		void OnEnable()
		{
			StartCoroutine(RefreshMessagesLoop());
		}

		private static string Colorize(object obj, string hexColor)
		{
			return TextColors.Colorize(obj, hexColor);
		}


		public static void RefreshAllPreviewText()
		{
			UpdateCurrentMsgText();
			UpdateNewMsgText();
		}

		public static void UpdateCurrentMsgText()
		{
			SetCurrentMsgText(VhOscChatbox.ChatboxMessage);
		}

		public static void SetCurrentMsgText(string message)
		{
			Instance.currentMsgText.text = Colorize(message, colorCode);
		}

		public static void SetCurrentMsgColor(string hexColor)
		{
			// Stored statically, so later redraws keep this color until the next call: white while
			// the chatbox shows, grey while hidden.
			colorCode = hexColor;
			UpdateCurrentMsgText();
		}

		public static void UpdateNewMsgText()
		{
			SetNewMsgText(VhOscMenuUI.NewChatboxMsg);
		}



		public static void SetNewMsgText(string message)
		{
			if (VhOscChatbox.ChatboxMessage == message)
				message = Colorize("(no change)", TextColors.Grey);

			Instance.newMsgText.text = message;
		}

		private IEnumerator RefreshMessagesLoop()
		{
			while (gameObject.activeInHierarchy)
			{
				RefreshAllPreviewText();

				yield return new WaitForSecondsRealtime(msgLoopTime);
			}
		}
	}
}
