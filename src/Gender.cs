/// <summary>
/// Three values by declaration order; UNKNOW is 0, so it is the default value.
/// </summary>
public enum Gender
{
  UNKNOW,
  MALE,
  FEMALE,
}
