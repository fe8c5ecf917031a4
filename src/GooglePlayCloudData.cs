/*
 * Reads the saved JSON from Google Play state slot 0 when signed in, else returns empty.
 */
using LitJson;
using UnityEngine;

public class GooglePlayCloudData : CloudDataReslover
{
    protected override string GetDataFromCloud()
    {
        if( PlayGameServices.isSignedIn() )
        {
            return PlayGameServices.stateDataForKey(0);
        }

        return string.Empty;
    }
}
