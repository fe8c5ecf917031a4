/// <summary>
/// Returns the localized-text id of an achievement's name, which the achievement popup sets as
/// Caption.TextID, or -1 when the achievement has none. The switch holds 39 cases.
/// </summary>
public class GameAchievementsNames
{
	public static int GetAchievementName( E_AchievementID achievementId )
	{
		// -1 marks an achievement with no name text; ReportAchievement checks for it before
		// showing a popup.
		int ID = -1;
		switch ( achievementId )
		{
			// Ids run consecutively from 5500 through 5538 in case order, one per listed
			// achievement; for example SportsCar, the 23rd case, gets 5500 + 22 = 5522.
			case E_AchievementID.CreatePhoto: ID = 5500; break;
			case E_AchievementID.CreateTwentyPhotos: ID = 5501; break;
			case E_AchievementID.CreateHundredPhotos: ID = 5502; break;
			case E_AchievementID.SharePhoto: ID = 5503; break;
			case E_AchievementID.ShareTwentyPhotos: ID = 5504; break;
			case E_AchievementID.ShareHundredPhotos: ID = 5505; break;
			case E_AchievementID.CompleteFiveDaVinci: ID = 5506; break;
			case E_AchievementID.PaddleBoat: ID = 5507; break;
			case E_AchievementID.BoringMachine: ID = 5508; break;
			case E_AchievementID.AlternateRotation: ID = 5509; break;
			case E_AchievementID.Catapult: ID = 5510; break;
			case E_AchievementID.Hammer: ID = 5511; break;
			case E_AchievementID.LanternSystem: ID = 5512; break;
			case E_AchievementID.MirrorGrinder: ID = 5513; break;
			case E_AchievementID.PolishingMachine: ID = 5514; break;
			case E_AchievementID.PillarLifter: ID = 5515; break;
			case E_AchievementID.ReciprocatingMotion: ID = 5516; break;
			case E_AchievementID.WaterSaw: ID = 5517; break;
			case E_AchievementID.Ballista: ID = 5518; break;
			case E_AchievementID.CatapultBow: ID = 5519; break;
			case E_AchievementID.ChopperBlackJade: ID = 5520; break;
			case E_AchievementID.ChopperBrimstoneBeauty: ID = 5521; break;
			case E_AchievementID.SportsCar: ID = 5522; break;
			case E_AchievementID.TurtleSubmarine: ID = 5523; break;
			case E_AchievementID.Trevithick: ID = 5524; break;
			case E_AchievementID.Colt1911: ID = 5525; break;
			case E_AchievementID.M4A1: ID = 5526; break;
			case E_AchievementID.SWModel53: ID = 5527; break;
			case E_AchievementID.SlingsterDragster: ID = 5528; break;
			case E_AchievementID.MesserschmittBf109G6: ID = 5529; break;
			case E_AchievementID.StuG40AusfG: ID = 5530; break;
			case E_AchievementID.PzKpfwPantherAusfG: ID = 5531; break;
			case E_AchievementID.SupermarineSpitfireMkIXCXVI: ID = 5532; break;
			case E_AchievementID.PirateShip: ID = 5533; break;
			case E_AchievementID.StirlingEngine: ID = 5534; break;
			case E_AchievementID.BeamEngine: ID = 5535; break;
			case E_AchievementID.TyrannosaurusRex: ID = 5536; break;
			case E_AchievementID.Triceratops: ID = 5537; break;
			// An enum member without a case here is left at -1, so its popup is skipped.
			case E_AchievementID.Stegosaurus: ID = 5538; break;
		}
		
		return ID;
	}
}
