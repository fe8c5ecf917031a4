/*
 * Maps a model to the achievement earned for it by exact, case-sensitive matching of a name string
 * against a fixed table. The name is the model's asset bundle package name when that is non-empty,
 * otherwise the object name.
 */
using System.Collections.Generic;

public class GameAchievementsModels
{
	static Dictionary<string, int> s_ModelAchievementIds;

	/// <summary>
	/// Returns true only when the name matched; on false, achievementId still holds SportsCar, so
	/// callers must check the result before using it.
	/// </summary>
	public static bool GetAchievementIdFromModel( Model model, out E_AchievementID achievementId )
	{
		bool isLock = true;
		achievementId = E_AchievementID.SportsCar; //:(NOTE) JUST ANY VALID VALUE TO JUST-NOT-CRASH

		// Example: a model with an empty package name and object name "Drill" yields
		// BoringMachine; once a package name is set, the object name is ignored.
		string modelName = ( 0 < model.AssetBundleInfo.PackageName.Length ) ? model.AssetBundleInfo.PackageName : model.name;
		switch ( modelName )
		{
		case "PaddleBoat": { achievementId = E_AchievementID.PaddleBoat; break; }
		case "Drill": { achievementId = E_AchievementID.BoringMachine; break; }
		case "AlternateRotation": { achievementId = E_AchievementID.AlternateRotation; break; }
		// CatapultL1 and Catapult are distinct keys that map to Catapult and CatapultBow
		// respectively, so the exact string decides which achievement is chosen.
		case "CatapultL1": { achievementId = E_AchievementID.Catapult; break; }
		case "Hammer": { achievementId = E_AchievementID.Hammer; break; }
		case "LanternSystem": { achievementId = E_AchievementID.LanternSystem; break; }
		case "MirrorGrinding": { achievementId = E_AchievementID.MirrorGrinder; break; }
		case "MirrorPolishingMachine": { achievementId = E_AchievementID.PolishingMachine; break; }
		case "PillarLifter": { achievementId = E_AchievementID.PillarLifter; break; }
		case "ReciprocatingMotion": { achievementId = E_AchievementID.ReciprocatingMotion; break; }
		case "WaterSaw": { achievementId = E_AchievementID.WaterSaw; break; }
		case "Ballista": { achievementId = E_AchievementID.Ballista; break; }
		case "Catapult": { achievementId = E_AchievementID.CatapultBow; break; }
		case "Chopper": { achievementId = E_AchievementID.ChopperBlackJade; break; }
		case "Chopper2": { achievementId = E_AchievementID.ChopperBrimstoneBeauty; break; }
		// The prefab suffix is part of the key; a model named DodgeViper without it does not
		// match.
		case "DodgeViper_prefab": { achievementId = E_AchievementID.SportsCar; break; }
		case "Turtle": { achievementId = E_AchievementID.TurtleSubmarine; break; }
		case "Trevithick": { achievementId = E_AchievementID.Trevithick; break; }
		case "Colt1911": { achievementId = E_AchievementID.Colt1911; break; }
		case "M4A1": { achievementId = E_AchievementID.M4A1; break; }
		case "SW_53": { achievementId = E_AchievementID.SWModel53; break; }
		case "RevellSlingsterDragster": { achievementId = E_AchievementID.SlingsterDragster; break; }
		case "RevellMesserschmittBf109G-6": { achievementId = E_AchievementID.MesserschmittBf109G6; break; }
		case "RevellStuG40AusfG": { achievementId = E_AchievementID.StuG40AusfG; break; }
		case "RevellPzKpfwPantherAusfG": { achievementId = E_AchievementID.PzKpfwPantherAusfG; break; }
		case "RevellSpitfireMkIXCXVI": { achievementId = E_AchievementID.SupermarineSpitfireMkIXCXVI; break; }
		case "RevellPirateShip": { achievementId = E_AchievementID.PirateShip; break; }
		case "Stirling": { achievementId = E_AchievementID.StirlingEngine; break; }
		case "BeamEngine": { achievementId = E_AchievementID.BeamEngine; break; }
		case "DinoTyranosaurus2": { achievementId = E_AchievementID.TyrannosaurusRex; break; }
		case "Triceratops": { achievementId = E_AchievementID.Triceratops; break; }
		case "Stegosaurus": { achievementId = E_AchievementID.Stegosaurus; break; }	
		// Any other name, including one that differs only in letter case, returns false.
		default: { isLock = false; break; }
		}

		return isLock;
	}		
}
