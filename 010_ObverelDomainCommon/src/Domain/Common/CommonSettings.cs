/*
 * Adds a parameterless constructor and two settings event handlers, both with empty bodies, to a
 * partial settings class.
 */
using System.Configuration;

namespace Obverel.Domain.Common.Properties
{
	public sealed partial class CommonSettings
	{
		public CommonSettings()
		{
		}

		private void SettingChangingEventHandler(object sender, System.Configuration.SettingChangingEventArgs e)
		{
		}

		private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}
	}
}
