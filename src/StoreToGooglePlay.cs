using UnityEngine;

public class StoreToGooglePlay : StoreToCloud
{
    private const int NUMBER_OF_SLOTS = 4;
    private const int SLOT_SIZE_IN_BYTES = 1024 * 250; //Google Play 에서 하나의 Slot당 할당하는 용량이 256KB 이다.

    /// <summary>
    /// 데이터를 GooglePlay Cloud에 저장 합니다.
    /// </summary>
    /// <param name="json">json 스트링.</param>
    protected override void SaveDataToCloud(string json)
    {
        // When signed out nothing is sent, and the data stays only in PlayerPrefs.
        if( PlayGameServices.isSignedIn() )
        {
            //json 스트링을 GooglePlay Cloud slot에 저장김.
            PlayGameServices.setStateData(json, 0);
            // Uses slot 0, the same slot GooglePlayCloudData reads.
            PlayGameServices.updateCloudDataForKey(0, true);
        }
    }    
}
