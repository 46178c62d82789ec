/// <summary>
/// Seven values, loader 0 through movieIntro 6, in declaration order; loader is the default.
/// </summary>
internal enum gameScenes
{
	loader,
	mainMenu,
	mapMenu,
	selectMenu,
	level,
	unlockMenu,
	movieIntro
}
