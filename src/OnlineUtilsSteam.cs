/*
 * Turns a Steam user's avatar into a Unity texture of the requested size, or returns null when
 * Steam has no image ready.
 */
using UnityEngine;
using Steamworks;

public static class OnlineUtilsSteam
{
    //http://wiki.teamfortress.com/wiki/WebAPI/GetPlayerSummaries
    //GetSmallAvatar	The user's 32x32 pixel avatar.
    //GetMediumAvatar	The user's 64x64 pixel avatar.
    //GetLargeAvatar	The user's 184x184 pixel avatar.
    public enum eAvatarSize
    {
        SMALL,
        MEDIUM,
        LARGE,
    }

    public static Texture2D GetPlayerAvatar(CSteamID id, eAvatarSize size)
    {
        int handle = 0;

        switch (size)
        {
            case eAvatarSize.SMALL:
                handle = SteamFriends.GetSmallFriendAvatar(id);
                break;
            case eAvatarSize.MEDIUM:
                handle = SteamFriends.GetMediumFriendAvatar(id);
                break;
            case eAvatarSize.LARGE:
                handle = SteamFriends.GetLargeFriendAvatar(id);
                break;
        }

        uint width;
        uint height;
        // Steam image data is 4 bytes per pixel RGBA, e.g. 64x64 needs 16384 bytes; a zero or
        // unknown size returns null.
        if (SteamUtils.GetImageSize(handle, out width, out height) && width > 0 && height > 0)
        {
            byte[] data = new byte[width * height * 4];
            SteamUtils.GetImageRGBA(handle, data, 4 * (int)(width * height));
            var texture = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, mipChain: false);
            texture.LoadRawTextureData(data);
            // Apply uploads the copied pixels; the returned reference is the only one kept.
            texture.Apply();
            return texture;
        }

        return null;
    }
}
