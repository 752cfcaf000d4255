/*
 * Exposes the build version and keeps the previous run's version in PlayerPrefs, running
 * migrations when the two differ.
 */
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Migration;
using Alsanor.DiamondDash.Utils;
using UnityEngine;
using Versioning;

namespace Alsanor.DiamondDash.Services
{
	public class AppVersionService
	{
		public string CurrentVersionAsString{ get; private set;}
		public Version CurrentVersion{ get; private set;}
		
		const string _LastVersionKey = "LastVersionString";
		
		public AppVersionService()
		{
			CurrentVersion = Versioning.Version.Load();
			CurrentVersionAsString = CurrentVersion.ToString();
			
			// Outside production the lowercased environment name is appended with no separator;
			// only the display string changes, and CurrentVersion stays as loaded.
			if(SbsEnvironment.Env != SbsEnvironment.Type.PRODUCTION)
				CurrentVersionAsString += SbsEnvironment.Env.ToString().ToLower();
			
		}
		
		#region PlayerPrefs
		/// <summary>
		/// Returns null both when the key is missing and when it holds an empty string.
		/// </summary>
		static Version? GetLastVersion(){
			if(!PlayerPrefs.HasKey(_LastVersionKey)){
				return null;
			}
			string ret = PlayerPrefs.GetString(_LastVersionKey);
			if(!string.IsNullOrEmpty(ret)){
				return Version.GetVersionFromString(ret);
			}
			return null;
		}
		
		static void SetLastVersion(Version version){
			PlayerPrefs.SetString(_LastVersionKey, version.ToString());		
			PlayerPrefs.Save();
		}
		
		#endregion
		
		/// <summary>
		/// only call this method from explicit places where the 'LastVersion' is needed, else - production will crash
		/// </summary>
		public void CheckLastVersionAndUpdate(){
			
			
			Version? lastVersion = GetLastVersion();
			Version currentVersion = CurrentVersion;
			
			if(!lastVersion.HasValue){
				// first time start
				SetLastVersion(currentVersion);
				return;
			}
			// Any difference, including a lower current version, runs migration from the stored
			// version; the new version is stored only after Migrate returns, so a migration that
			// throws runs again on the next check.
			if(lastVersion.Value != currentVersion){
				UpdateMigration.Migrate((Version)lastVersion);
				SetLastVersion(currentVersion);
			}
		}
		
	}
}
