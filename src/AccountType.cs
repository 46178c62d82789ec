/// <summary>
/// First six members take 0 to 5; TYPE1 to TYPE10 skip to 11 through 20, leaving 6 to 10 unnamed.
/// </summary>
public enum AccountType
{
  ANONYMOUS,
  REGISTERED,
  SINA_WEIBO,
  QQ,
  QQ_WEIBO,
  ND91,
  TYPE1 = 11,
  TYPE2 = 12,
  TYPE3 = 13,
  TYPE4 = 14,
  TYPE5 = 15,
  TYPE6 = 16,
  TYPE7 = 17,
  TYPE8 = 18,
  TYPE9 = 19,
  TYPE10 = 20,
}
