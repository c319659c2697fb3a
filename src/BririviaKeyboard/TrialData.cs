/*
 * Checks whether a trial has ended by decrypting an expiry date stored in the local-machine
 * registry; a lazily created single instance exposes the result.
 */
using System;
using System.Globalization;
using Microsoft.Win32;
using Bririvia.Keyboard.Common;

namespace Bririvia.Keyboard
{
	public class TrialData
	{
		private static TrialData s_instance;
		private TrialData()
		{

		}
		public static TrialData Instance
		{
			get
			{
				// Created on first use, without locking.
				return s_instance ?? (s_instance = new TrialData());
			}
		}
		public bool TrialTimeEllapsed
		{
			get
			{
				var expireDate = GetTrialPeriod();
				// The expiry day itself still counts as inside the trial.
				return DateTime.Today > expireDate ? true : false;
			}
		}
		public static DateTime GetTrialPeriod()
		{
			using (var sections = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).OpenSubKey(@"Software\Unicorn\briviLio"))
			{
					String str = (String)sections.GetValue("TrialPeriod");
					var expireDate = InstallStringCryptography.DecryptToString(str);
					// Decrypted text must match the four-digit year, two-digit month, two-digit
					// day layout exactly, or ParseExact throws.
					return DateTime.ParseExact(expireDate, "yyyyMMdd", CultureInfo.InvariantCulture);
			}
		}
	}
}
