/*
 * Keeps avatar parameter values in a static table keyed by VhOscAviParam, mirrors each change to
 * VhOscMenuUI and sends it through VhOscCoreSender when VhOscManager.CanSetAviParams allows.
 * Initialize builds the table from configured names, counting empty ones as disabled, then sets
 * starting values; Start launches a coroutine that resends every stored value each AvatarsLoopTime
 * seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static UnityEngine.UI.GridLayoutGroup;

namespace VH
{
	public class VhOscAviParams : MonoBehaviour
	{
		/// <summary>
		/// Holds only enabled parameters; disabled ones have no entry, so setting them is ignored.
		/// </summary>
		private static readonly Dictionary<VhOscAviParam, AviParamData> avatarParams = new();

		private static int _disabledParamsCount = 0;

		private const int ParamNameLengthMax = 32;

		private static VhOscMenuUI OscMenuUI => VhOscManager.OscMenuUI;
		private static VhOscCoreSender OscCoreSender => VhOscManager.OscCoreSender;

		public static int DisabledParamsCount => _disabledParamsCount;

		public static void Initialize()
		{
			// Must run once only: a second call makes Dictionary.Add throw on the first enabled
			// key.
			PopulateDictionary();
			// Runs after population, since SetBool and SetInt skip parameters not yet in the
			// table.
			SetInitialValues();
		}

		private static void PopulateDictionary()
		{
			AddDictEntry<AviParamData_Bool>(VhOscAviParam.Handheld_On);

			AddDictEntry<AviParamData_Int>(VhOscAviParam.Bindings_Profile);
			AddDictEntry<AviParamData_Int>(VhOscAviParam.Gamepad_Type);

			AddDictEntry<AviParamData_Bool>(VhOscAviParam.Screens_Main);
			AddDictEntry<AviParamData_Bool>(VhOscAviParam.Screens_Top);

			AddDictEntry<AviParamData_Int>(VhOscAviParam.Color_Profile);

			AddDictEntry<AviParamData_Int>(VhOscAviParam.Tracker_Mode);
		}

		private static void AddDictEntry<T>(VhOscAviParam param) where T : AviParamData, new()
		{
			// If the parameter name string is null or empty, it's disabled
			if (!TryGetParamName(param, out var paramName))
			{
				_disabledParamsCount++;
				return;
			}

			var data = new T
			{
				Parameter = param,
				Name = paramName
			};

			avatarParams.Add(param, data);

			OscMenuUI.SetAviParam(data);
		}

		private static void SetInitialValues()
		{
			// Screens_Main, Screens_Top and Tracker_Mode are not set here and keep the false or 0
			// of a new entry.
			SetBool(VhOscAviParam.Handheld_On, false);
			SetInt(VhOscAviParam.Bindings_Profile, 0);
			SetInt(VhOscAviParam.Gamepad_Type, 0);
			SetInt(VhOscAviParam.Color_Profile, 0);
		}




		public static void SetBool(VhOscAviParam parameter, bool value)
		{
			if (!avatarParams.TryGetValue(parameter, out var param))
			{
				return;
			}

			// The entry must have been added as AviParamData_Bool; calling SetBool on an int
			// parameter throws InvalidCastException.
			var paramB = (AviParamData_Bool)param;

			paramB.Value = value;
			// The value is stored and shown even when sending is not allowed, so the refresh loop
			// can send it later.
			OscMenuUI.SetAviParam(paramB);

			if (VhOscManager.CanSetAviParams)
				OscCoreSender.SendAvatarParameter(param.Name, value);
		}

		public static void SetInt(VhOscAviParam parameter, int value)
		{
			if (!avatarParams.TryGetValue(parameter, out var param))
			{
				return;
			}

			var paramI = (AviParamData_Int)param;

			paramI.Value = value;
			OscMenuUI.SetAviParam(paramI);

			if (VhOscManager.CanSetAviParams)
				OscCoreSender.SendAvatarParameter(param.Name, value);
		}

		public static string GetParamName(VhOscAviParam param)
		{
			var config = VhOscManager.OscConfig;

			// Without a config every parameter counts as disabled.
			if (config == null)
				return null;

			string paramName = param switch
			{
				VhOscAviParam.Handheld_On => config.VH_Handheld_On,
				VhOscAviParam.Bindings_Profile => config.VH_Bindings_Profile,
				VhOscAviParam.Gamepad_Type => config.VH_Gamepad_Type,
				VhOscAviParam.Screens_Main => config.VH_Screens_Main,
				VhOscAviParam.Screens_Top => config.VH_Screens_Top,
				VhOscAviParam.Color_Profile => config.VH_Color_Profile,
				VhOscAviParam.Tracker_Mode => config.VH_Tracker_Mode,
				_ => null
			};

			// Non-ASCII runs become "_" and the result is cut to 32 characters, e.g. a
			// 40-character name keeps its first 32; null stays null.
			StringFilters.AsciiThenTruncate(ref paramName, ParamNameLengthMax);

			return paramName;
		}

		public static bool TryGetParamName(VhOscAviParam param, out string paramName)
		{
			paramName = GetParamName(param);
			return IsParamNameEnabled(paramName);
		}

		public static bool IsParamNameEnabled(string paramName)
		{
			return !string.IsNullOrEmpty(paramName);
		}

		// Start is called before the first frame update
		void Start()
		{
			StartCoroutine(RefreshParamsLoop());
		}

		private static void RefreshAllParams()
		{
			foreach (var kvp in avatarParams)
			{
				var data = kvp.Value;
				// Exact type match, so only the two concrete data classes are sent.
				Type t = data.GetType();

				if (t == typeof(AviParamData_Bool))
				{
					var d = (AviParamData_Bool)data;

					OscCoreSender.SendAvatarParameter(d.Name, d.Value);
				}

				else if (t == typeof(AviParamData_Int))
				{
					var d = (AviParamData_Int)data;

					OscCoreSender.SendAvatarParameter(d.Name, d.Value);
				}
			}
		}


		private IEnumerator RefreshParamsLoop()
		{
			// Read once, so a changed AvatarsLoopTime applies only to a loop started later.
			float loopTime = VhOscConfigHandler.OscConfigData.AvatarsLoopTime;

			if (!VhOscManager.ValidateAvatarsLoopTime(loopTime, sendLogs: true))
			{
				// Abort the looping if loop time is invalid
				yield break;
			}

			while (true)
			{
				// Sends every value again on each pass, even when nothing changed, while sending is
				// allowed.
				if (VhOscManager.CanSetAviParams)
					RefreshAllParams();

				yield return new WaitForSecondsRealtime(loopTime);
			}
		}


		public static void UpdateOverlayIndicator()
		{
			// The indicator shows whether values are currently allowed to be sent.
			OverlayIndicators.SetIndicatorActive(IndicatorIcon.OscAvatarParams, VhOscManager.CanSetAviParams);

			OscMenuUI.UpdateAreAviParamsActive();
		}
	}

	/// <summary>
	/// Parameter is the table key and Name the filtered config name passed to SendAvatarParameter.
	/// </summary>
	public class AviParamData
	{
		public VhOscAviParam Parameter;
		public string Name;
	}

	public class AviParamData_Int : AviParamData
	{
		public int Value;
	}


	public class AviParamData_Bool : AviParamData
	{
		public bool Value;
	}
}
