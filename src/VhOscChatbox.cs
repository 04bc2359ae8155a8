/*
 * Shows and hides a chatbox message sent through VhOscManager.OscCoreSender. Showing starts a
 * coroutine that resends the shared static message every ChatboxLoopTime real seconds while the
 * chatbox, OSC and the handheld are all enabled, then hides it once any is off. Sends, and hides
 * except ForceHideAndDestroy's, wait until MsgCooldownTime has passed since the last send; an
 * early hide is retried by a second coroutine. InitializeChatbox must run first, as it sets
 * Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VH
{
	public class VhOscChatbox : MonoBehaviour
	{
		private static VhOscChatbox instance_;
		public static VhOscChatbox Instance => instance_;

		public const float MsgCooldownTime = 1.2f;

		private VhOscChatMsgTpl messageTemplate = VhOscChatMsgTpl.Default;

		private bool isDisplayingChatMsg;
		private bool destroyAfterHide;
		private float lastChatMsgTime;

		private VhOscGetTitleFrom getTitleFrom;
		private VhOscUpdMsgWhen updMsgWhen;

		private static VH_OSC_Settings oscSettings_;
		private static VH_OSC_Settings OscSettings
		{
			get
			{
				// Fetched once and cached; later settings changes are not re-read here.
				if (oscSettings_ == null)
					oscSettings_ = (VH_OSC_Settings)SettingsWrangler.GetSettings<VH_OSC_Settings>();

				return oscSettings_;
			}
		}

		/// <summary>
		/// Uses real time, unaffected by timeScale; lastChatMsgTime starts at 0, so sends in the
		/// first 1.2 s after startup are skipped.
		/// </summary>
		public bool ChatboxTooEarly => (Time.realtimeSinceStartup - lastChatMsgTime) <= MsgCooldownTime;

		private static string chatboxMsg = VhOscChatMsgMaker.DefaultMsgWithEmoji;
		public static string ChatboxMessage => chatboxMsg;


		public void InitializeChatbox()
		{
			// The title source is set before the template because a template change rebuilds the
			// message with getTitleFrom. Since messageTemplate starts as Default, a saved Default
			// template rebuilds nothing and the message stays DefaultMsgWithEmoji.
			SetGetTitleFrom(OscSettings.getTitleFrom);
			SetChatboxMsgTemplate(OscSettings.messageTemplate);
			SetUpdMsgWhen(OscSettings.updMsgWhen);

			instance_ = this;
		}




		public void SetChatboxVisability(bool visable)
		{
			if (visable)
				ShowVrcChatbox();

			else
				HideVrcChatbox();
		}

		private void ShowVrcChatbox()
		{
			// isDisplayingChatMsg turns true only on an actual send, so a second show before then
			// restarts the loop.
			if (isDisplayingChatMsg)
				return;

			if (!VhOscManager.ChatboxEnabled)
				return;

			if (updMsgWhen == VhOscUpdMsgWhen.ChatboxShown)
				UpdateChatboxMsg();

			StartChatboxMsgLoop();
		}

		private void HideVrcChatbox()
		{
			if (!isDisplayingChatMsg)
				return;

			if (ChatboxTooEarly)
			{
				// Start a coroutine to wait for the remaining cool-downtime before HIDING chatbox
				StartWaitToHideChatbox();

				return;
			}

			SendHideChatboxMsg();
		}




		public static void SetChatboxMsg(string message)
		{
			// Identical text is ignored, so preview and log change only on a real change.
			if (message == chatboxMsg)
				return;

			chatboxMsg = message;

			VhOscChatboxPreviews.SetCurrentMsgText(message);

			DebugUtilities.Log($"Set OSC chatbox message to '{chatboxMsg}'");
		}

		public void SetChatboxMsgTemplate(VhOscChatMsgTpl template)
		{
			// If this is the same template as before, do nothing
			if (template == messageTemplate)
				return;

			messageTemplate = template;

			UpdateChatboxMsg();

			DebugUtilities.Log($"OSC chatbox message template set to '{template}'");
		}

		public void UpdateChatboxMsg()
		{
			SetChatboxMsg(VhOscChatMsgMaker.MakeChatboxMsg(messageTemplate, getTitleFrom));
		}

		public void SetUpdMsgWhen(VhOscUpdMsgWhen when)
		{
			updMsgWhen = when;
		}

		public void SetGetTitleFrom(VhOscGetTitleFrom getFrom)
		{
			getTitleFrom = getFrom;
		}




		private void SendChatboxMsg()
		{
			if (!VhOscManager.ChatboxEnabled)
				return;

			// A loop pass under 1.2 s after the last send is skipped; with loop time 1.0, after a
			// send at 10 s the next goes out at about 12 s.
			if (ChatboxTooEarly)
				return;

			var oscSender = VhOscManager.OscCoreSender;

			if (oscSender == null)
				return;

			isDisplayingChatMsg = true;
			lastChatMsgTime = Time.realtimeSinceStartup;

			oscSender.SendChatboxMsg(chatboxMsg);

			ActiveChatboxNotify(true);
		}

		private void SendHideChatboxMsg()
		{
			var oscSender = VhOscManager.OscCoreSender;

			// Without a sender nothing changes, so the display flag and any pending destroy stay
			// set.
			if (oscSender == null)
				return;

			isDisplayingChatMsg = false;

			oscSender.HideChatbox();
			ActiveChatboxNotify(false);

			if (destroyAfterHide)
				SelfDestruct();
		}


		private Coroutine chatboxMsgLoopCo;
		private void StartChatboxMsgLoop()
		{
			if (chatboxMsgLoopCo != null)
				StopCoroutine(chatboxMsgLoopCo);

			chatboxMsgLoopCo = StartCoroutine(ChatboxMsgLoop());
		}

		public void StopChatboxMsgLoop()
		{
			if (chatboxMsgLoopCo == null)
				return;

			// Stops the loop only; no hide is sent and the display flag keeps its value.
			StopCoroutine(chatboxMsgLoopCo);
		}

		private IEnumerator ChatboxMsgLoop()
		{
			// Read once per loop start, so a changed value applies on the next show.
			float loopTime = VhOscConfigHandler.OscConfigData.ChatboxLoopTime;

			DebugUtilities.Log($"Starting Chatbox Msg Loop with loop time '{loopTime}'");

			if (!VhOscManager.ValidateChatboxLoopTime(loopTime, sendLogs: true))
			{
				// Abort the looping if loop time is invalid
				DebugUtilities.Log($"Chatbox loop aborted because Loop Time is invalid");
				yield break;
			}

			while (VhOscManager.ChatboxEnabled && VhOscManager.OscActive && HandheldManager.HandheldEnabled)
			{
				if (updMsgWhen == VhOscUpdMsgWhen.LoopTime)
					UpdateChatboxMsg();

				SendChatboxMsg();

				yield return new WaitForSecondsRealtime(loopTime);
			}

			HideVrcChatbox();
		}


		private void ActiveChatboxNotify(bool active)
		{
			if (active)
			{
				OverlayIndicators.SetIndicatorActive(IndicatorIcon.OscChatbox, true);
				VhOscChatboxPreviews.SetCurrentMsgColor("#FFFFFF");
			}

			else
			{
				OverlayIndicators.SetIndicatorActive(IndicatorIcon.OscChatbox, false);
				VhOscChatboxPreviews.SetCurrentMsgColor("#808080");
			}
		}
		
		private Coroutine waitToHideChatboxCo;
		private void StartWaitToHideChatbox()
		{
			if (waitToHideChatboxCo != null)
				StopCoroutine(waitToHideChatboxCo);

			waitToHideChatboxCo = StartCoroutine(WaitToHideChatbox());
		}

		private IEnumerator WaitToHideChatbox()
		{
			DebugUtilities.Log($"Waiting {MsgCooldownTime}s before hiding chatbox to avoid rate limit...");

			yield return new WaitForSecondsRealtime(MsgCooldownTime);

			// Rechecks state: a send during the wait delays the hide again, and an already hidden
			// chatbox does nothing.
			HideVrcChatbox();
		}
		// HIDE AND DESTROY //

		public void HideThenDestroy()
		{
			if (isDisplayingChatMsg)
			{
				// The flag makes SendHideChatboxMsg destroy the object once the hide, possibly
				// delayed by the cooldown, goes out.
				destroyAfterHide = true;
				HideVrcChatbox();

				return;
			}

			SelfDestruct();
		}

		public void ForceHideAndDestroy()
		{
			if (isDisplayingChatMsg)
			{
				destroyAfterHide = true;
				// Skips the cooldown check and hides at once.
				SendHideChatboxMsg();

				return;
			}

			SelfDestruct();
		}

		private void SelfDestruct()
		{
			// The manager is told before Destroy, which takes effect at the end of the frame.
			VhOscManager.OscChatboxDestroyed();
			Destroy(gameObject);
		}
	}
}
