/// <summary>
/// Skill portraits that no object type of this game has. The values lie past objectTypes, so
/// these cases match no skill.
/// </summary>
enum actionTypes
{
	roll = 100,
	sleep
}
