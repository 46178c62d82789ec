/// <summary>
/// Indexes into DataManager.levelDataList. vine and pier are the two paths that open after nest.
/// </summary>
enum levelTypes
{
	city = 1,
	nest = 2,
	vine = 3,
	pier = 6
}
