/*
 * Plays sound effects chosen by a string key through one switch, sending each key to one of
 * several AudioSources, and separately mutes or unmutes the ambience and music sources. Play first
 * resets volume and pitch on the two general sources, so a change made for one key (quieter
 * clicks, the raised right-arrow pitch) never carries over to the next call. A key that matches no
 * case plays nothing.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

#pragma warning disable CS0108

public class SoundManager : Singleton<SoundManager>
{
    public AudioSource audioSource;
    public AudioSource audioSource2;

    public AudioSource ambience;
    public AudioSource music;

    public AudioSource pitch;
    public AudioSource countPoints;

    public AudioClip miss;
    public AudioClip jump;
    public AudioClip count;
    public AudioClip upgrade;
    public AudioClip boost;
    public AudioClip great;
    public AudioClip lucky;
    public AudioClip perfect;
    public AudioClip fakeRecord;
    public AudioClip newRecord;
    public AudioClip highscore;
    public AudioClip backButton;
    public AudioClip selectButton;
    public AudioClip unlockedSkin;
    public AudioClip newSkinUI;
    public AudioClip arrow;

    /// <summary>
    /// Keys using PlayOneShot overlap whatever that source is already playing. Keys that assign
    /// clip and call Play replace it instead, so "upgrade" followed by "fakeRecord" cuts the
    /// upgrade sound off.
    /// </summary>
    public void Play( string name )
    {
        audioSource.volume = 0.8f;
        audioSource.loop = false;
        audioSource.pitch = 1f;

        audioSource2.volume = 0.8f;
        audioSource2.pitch = 1f;

        switch ( name )
        {
            case "arrowLeft":
            {
                audioSource2.clip = arrow;
                audioSource2.Play();
                break;
            }
            
            case "arrowRight":
            {
                // The slightly higher pitch makes right sound different from left while both use
                // the one arrow clip.
                audioSource2.pitch = 1.05f;
                audioSource2.clip = arrow;
                audioSource2.Play();
                break;
            }

            case "newSkinUI":
            {
                audioSource2.clip = newSkinUI;
                audioSource2.Play();
                break;
            }

            case "selectButton":
            {
                audioSource2.volume = 0.3f;
                audioSource2.clip = selectButton;
                audioSource2.Play();
                break;
            }

            case "unlockedSkin":

                audioSource2.volume = 0.3f;
                audioSource2.clip = unlockedSkin;
                audioSource2.Play();
                break;

            case "backButton":

                audioSource2.clip = backButton;
                audioSource2.Play();
                break;

            case "miss":

                audioSource.PlayOneShot( miss );
                break;
                    
            case "jump":

                audioSource.PlayOneShot( jump );
                break;
            
            case "count":
                
                // Skipped while a count sound is still playing, so rapid repeated calls during a
                // score count do not stack up.
                if ( !countPoints.isPlaying )
                    countPoints.PlayOneShot( count );
                   
                break;
            
            case "highscore":
                
                audioSource.PlayOneShot( highscore );
                break;

            case "upgrade":

                audioSource.clip = upgrade;
                audioSource.Play();
                break;

            case "boost":
                
                pitch.PlayOneShot( boost );
                break;
            
            case "great":

                // PlayOneShot is scaled by the source volume, so the 0.6 set here plays this clip
                // quieter than miss or jump, which use the 0.8 set above.
                audioSource.volume = 0.6f;
                audioSource.PlayOneShot( great );
                break;
            
            case "perfect":

                audioSource.volume = 0.6f;
                audioSource.PlayOneShot( perfect );
                break;
            
            case "lucky":

                audioSource.volume = 0.6f;
                audioSource.PlayOneShot( lucky );
                break;

            case "fakeRecord":

                audioSource.clip = fakeRecord;
                audioSource.Play();
                break;

            case "newRecord":
                
                audioSource.volume = 0.6f;
                audioSource.PlayOneShot( newRecord );
                break;

        }
    }

    public void ResetSound()
    {
        // Sets fixed levels rather than restoring saved ones: ambience volume becomes 0.2 and the
        // boost source's pitch becomes 1.
        ambience.volume = 0.2f;

        pitch.pitch = 1f;
    }

    public void StopAudio()
    {
        // Muting keeps both sources running silently, so PlayAudio brings them back where they
        // are. Effect sources are never muted here.
        ambience.mute = true;
        music.mute = true;
    }

    public void PlayAudio()
    {
        ambience.mute = false;
        music.mute = false;
    }
}
