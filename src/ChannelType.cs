// The game's shared protocol library (own code): distribution channels of the app.
public enum ChannelType
{
    Official,
    TapTap,
    Huawei,
    Xiaomi,
}
