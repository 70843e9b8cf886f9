public enum EUICrateIcon
{
}
