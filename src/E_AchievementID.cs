/// <summary>
/// The game's achievements. The values run from 0 to n-1 without gaps, in the order of their pop-up
/// texts in GameAchievementsNames (5500 + value): GameAchievements.AchievementsData keeps slot i for
/// the value i, and the saved progress stores these numbers.
/// </summary>
public enum E_AchievementID
{
	CreatePhoto,
	CreateTwentyPhotos,
	CreateHundredPhotos,
	SharePhoto,
	ShareTwentyPhotos,
	ShareHundredPhotos,
	CompleteFiveDaVinci,
	PaddleBoat,
	BoringMachine,
	AlternateRotation,
	Catapult,
	Hammer,
	LanternSystem,
	MirrorGrinder,
	PolishingMachine,
	PillarLifter,
	ReciprocatingMotion,
	WaterSaw,
	Ballista,
	CatapultBow,
	ChopperBlackJade,
	ChopperBrimstoneBeauty,
	SportsCar,
	TurtleSubmarine,
	Trevithick,
	Colt1911,
	M4A1,
	SWModel53,
	SlingsterDragster,
	MesserschmittBf109G6,
	StuG40AusfG,
	PzKpfwPantherAusfG,
	SupermarineSpitfireMkIXCXVI,
	PirateShip,
	StirlingEngine,
	BeamEngine,
	TyrannosaurusRex,
	Triceratops,
	Stegosaurus
}
