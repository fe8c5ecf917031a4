/*
 * Returns a Google Play resolver only when SocialLoginEnabled is 1, else null.
 */
using UnityEngine;

public static class CloudDataResloverAbstractFactory
{
    static public CloudDataReslover Get()
    {
        if( PlayerPrefs.GetInt( "SocialLoginEnabled" ) == 1 )
            return new GooglePlayCloudData();

        return null;
    }
}
