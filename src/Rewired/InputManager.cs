/*
 * Supplies the Rewired input manager's platform hooks. DetectPlatform clears the editor and
 * webplayer flags and reports Windows whatever the device. CheckRecompile does nothing, and
 * GetExternalTools returns a new ExternalTools. CheckDeviceName matches a regex pattern
 * case-insensitively against either the device name or the device model.
 */
#pragma warning disable 1591

using System.ComponentModel;
using System.Text.RegularExpressions;
using UnityEngine;
using Rewired.Utils.Interfaces;
using Rewired.Utils;

namespace Rewired {
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class InputManager : InputManager_Base {
		public InputManager() { }
		protected override void DetectPlatform() {
			editorPlatform = Rewired.Platforms.EditorPlatform.None;
			platform = Rewired.Platforms.Platform.Unknown;
			webplayerPlatform = Rewired.Platforms.WebplayerPlatform.None;
			isEditor = false;
			
			string deviceName = SystemInfo.deviceName ?? string.Empty;
			string deviceModel = SystemInfo.deviceModel ?? string.Empty;
			platform = Rewired.Platforms.Platform.Windows;
		}

		#region New Code

		protected override void CheckRecompile() {
		}

		protected override IExternalTools GetExternalTools() {
			return new ExternalTools();
		}

		#endregion

		#region NewMethods

		private bool CheckDeviceName(string searchPattern, string deviceName, string deviceModel) {
			return (Regex.IsMatch(deviceName, searchPattern, RegexOptions.IgnoreCase) || Regex.IsMatch(deviceModel, searchPattern, RegexOptions.IgnoreCase));
		}

		#endregion
	}
}
