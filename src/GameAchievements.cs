/*
 * Keeps a local copy of achievement progress as percentages (0 to 100) and mirrors it to the
 * platform Achievements service, which works in fractions (0 to 1). The lazily created singleton
 * loads the locally saved JSON on first access. ReportAchievement writes one value to both sides,
 * uploads, saves and may show a popup, while SyncLocalAchievements keeps the larger of the local
 * and cloud value for every entry. Local data is an AchievementsData array with one
 * AchievementValue per E_AchievementID member, saved through GameSave under the key "Al".
 */
using System;
using UnityEngine;

public class GameAchievements : ScriptableObject
{
	private AchievementsData m_Achievements = new AchievementsData();

	static GameAchievements m_Instance = null;

	void OnDestroy()
	{
		Achievements.Done();
	}

	public static GameAchievements Instance 
	{
		get 
		{
			if (m_Instance == null)
			{
				m_Instance = ScriptableObject.CreateInstance<GameAchievements>();
				// m_Instance is already set at this point, so going through Instance does not
				// create a second object.
				Instance.LoadLocalAchievements();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// The callback is passed only to LogUser: when the user is already logged in and progress is
	/// already downloaded, nothing is called and the callback never runs.
	/// </summary>
	public void AttemptToLogUser( Action<bool> callback )
	{
		// try to log user if not logged
		if ( !Achievements.IsUserLogged() )
		{
			Achievements.Init();
			Achievements.LogUser( callback );
		}
		else if ( !Achievements.IsDownloadedAchievementsProgresses() )
			Achievements.LogUser( callback );
	}

	public bool IsUserLogged()
	{
		return Achievements.IsUserLogged();
	}

	public float GetAchievementProgress( E_AchievementID achievementID )
	{
		return m_Achievements.GetAchievementProgress( achievementID );
	}

	public bool IsAchievementUnlocked( E_AchievementID achievementID )
	{
		// Cloud state wins once it is downloaded; otherwise a local value within 0.001 of 100
		// counts, so 99.9995 is unlocked but 99.99 is not.
		if ( Achievements.IsDownloadedAchievementsProgresses() )
			return Achievements.IsAchievementUnlocked( achievementID );
		else
			return Mathf.Abs(GetAchievementProgress( achievementID )-100.0f) < 0.001f;
	}

	public void ReportAchievement( E_AchievementID achievementID, float progress, GuiFrontend frontend, bool clamp = true)
	{
		if ( clamp )
		{
			// clamping is important because
			// if/else for epsilon must be made (platform dependent)
			// This way achievement progress will always be in percents (range 0..100)
			progress = Mathf.Clamp( progress, 0.0f, 100.0f );
		}

		m_Achievements.SetAchievementProgress( achievementID, progress );
		// The platform takes a fraction, so a local 50 is sent as 0.5.
		Achievements.SetAchievementProgress( achievementID, progress / 100.0f );

		Achievements.UploadAchievements(true, false);
		SaveLocalAchievements();
		Analytics.ReportAchievement(achievementID.ToString(), progress.ToString()); 


		// The popup appears only for effectively complete progress (above 99.999) and only for
		// achievements that have a name text id; GetAchievementName returns -1 otherwise.
		if( (null != frontend) && (progress > 99.999f) && (GameAchievementsNames.GetAchievementName(achievementID) != -1))
		{
			GuiViewPopUpAchievement popup = frontend.GetView<GuiViewPopUpAchievement>(true);
			if (!popup.FastIsNull())
			{
				popup.ShowPopUpAchievement(GameAchievementsNames.GetAchievementName(achievementID));
			}
		}
	}

	public void SaveLocalAchievements()
	{
		string jsonData = LitJson.JsonMapper.ToJson( m_Achievements );
		GameSave.SaveAchievementsMeta( "Al", jsonData );
	}

	public void LoadLocalAchievements()
	{
		String achievementsString = GameSave.LoadAchievementsMeta("Al");

		if ( !String.IsNullOrEmpty( achievementsString ) )
		{
			AchievementsData allAchievementsData = new AchievementsData();
			// The parsed array keeps the saved length, which can differ from the current enum
			// count; ids absent from the current data are skipped by ExistAchievement.
			allAchievementsData = LitJson.JsonMapper.ToObject<AchievementsData>( achievementsString );
			
			// load only max values
			for (int i = 0; i < allAchievementsData.GetAchievementsCount(); i++)
			{
				E_AchievementID achievementID = allAchievementsData.Values[i].D; 

				if ( m_Achievements.ExistAchievement( achievementID ) )
				{
					float thisProgress = m_Achievements.GetAchievementProgress( achievementID );
					float otherProgress = allAchievementsData.GetAchievementProgress( achievementID );

					// The merge keeps the higher of the current and saved value per id: a saved 30
					// replaces a current 0, while a saved -5 is ignored.
					if ( thisProgress < otherProgress )
						m_Achievements.SetAchievementProgress( achievementID, otherProgress );
				}
			}
		}

		// repair for old savings
		m_Achievements.RepairConsistency();
	}

	// syncroniazed local with cloud
	public void SyncLocalAchievements()
	{
		// first we must refresh current game achievements from cloud
		if ( !Achievements.IsDownloadedAchievementsProgresses() )
			Achievements.UploadAchievements( true, false ); // this will call download

		// sincronize
		for (int i = 0; i < m_Achievements.GetAchievementsCount(); i++)
		{
			E_AchievementID achievementID = m_Achievements.Values[ i ].D; 
			float localValue = m_Achievements.Values[ i ].GetValue(); // between 0..100
			// Example: local 40 and cloud 0.55 give 55, which is written to both sides; entries
			// still at 0 are not sent.
			float cloudValue = Achievements.GetAchievementProgress( achievementID ) * 100.0f; // copute cloud value between 0..100 float
			
			// find max value
			if ( cloudValue > localValue )
				localValue = cloudValue;

			// skip if value 0
			if( 0.0f < localValue )
			{
				// upload
				m_Achievements.SetAchievementProgress( achievementID, localValue ); 
				Achievements.SetAchievementProgress( achievementID, localValue / 100.0f );
			}
		}

		// upload changes
		Achievements.UploadAchievements( true, false );
	
		// save locally
		SaveLocalAchievements();
	}

	#region Inner data structures

	public class AchievementsData
	{
		public AchievementValue[] Values;

		public AchievementsData()
		{
			// init array with all nulls
			int achievementsCount = Enum.GetValues( typeof( E_AchievementID ) ).Length;
			// Entry i gets id (E_AchievementID)i, so entries line up with enum members only when
			// those are numbered 0 to count-1; RepairConsistency and the index-based loops rely on
			// that layout.
			Values = new AchievementValue[ achievementsCount ];

			// set to new objects
			for (int i = 0; i < Values.Length; i++)
			{
				Values[ i ] = new AchievementValue( (E_AchievementID)i, 0.0f );
			}
		}

		public bool SetAchievementProgress( E_AchievementID id, float percent )
		{
			bool isFound = false;
			// Array.Find returns the first entry with this id, or null when none matches.
			AchievementValue obj = System.Array.Find( Values, ( AchievementValue item ) => { return item.D == id; } );
			if (obj != null)
			{
				obj.SetValue(percent);
			}
			
			return isFound;
		}
		
		public float GetAchievementProgress( E_AchievementID id )
		{
			float percent = 0.0f;

			AchievementValue obj = System.Array.Find( Values, ( AchievementValue item ) => { return item.D == id; } );
			if ( obj != null )
			{
				percent = obj.GetValue();
			}
			
			return percent;
		}

		public bool ExistAchievement( E_AchievementID id )
		{
			bool isFound = false;
			AchievementValue obj = System.Array.Find( Values, ( AchievementValue item ) => { return item.D == id; } );
			if ( obj != null )
				isFound = true;
			
			return isFound;
		}

		public int GetAchievementsCount()
		{
			return Values.Length;
		}

		public void RepairConsistency()
		{
			for (int i = 0; i < GetAchievementsCount(); i++)
			{
				// fix consistency
				if ((int)Values[ i ].D != i)
				{
					// An entry whose id does not match its index is renumbered and its progress is
					// discarded.
					Values[ i ].D = (E_AchievementID)i;
					Values[ i ].SetValue(0.0f);
				}

				// fix wrong values (~old), at least all should be between 0...100.9
				if (Values[ i ].GetValue() > 100.9f || Values[ i ].GetValue() < 0.0f)
				{
					// Values outside 0 to 100.9 are reset to 0; for example 150 becomes 0 while
					// 100.5 is kept.
					Values[ i ].SetValue(0.0f);
				}
			}
		}

		public class AchievementValue
		{
			// data
			public E_AchievementID D;
			public float V; // value between 0..100

			public AchievementValue()
			{
				// set some standard non-used value because we have to
				// because inner class has to have non-param constructor
				D = E_AchievementID.CreatePhoto;
				V = 0.0f;
			}

			public AchievementValue( E_AchievementID id, float percent )
			{
				D = id;
				SetValue( percent );
			}

			public float GetValue()
			{
				return V;
			}

			public void SetValue( float value )
			{
				V = value;
			}

			public E_AchievementID GetID()
			{
				return D;
			}
		}
	}
	#endregion
}
