/*
 * Routes trigger contacts by tag. Tagged objects must carry the matching component.
 */
using UnityEngine;

public class FakeRecordCollider : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Fake Record"))
        {
            other.GetComponent<FakeRecord>().SetRecordBeat();
        }

        if (other.CompareTag("Skin Banner"))
        {
            other.GetComponent<SkinBanner>().SetSkinBannerBeat();
        }

    }

}
