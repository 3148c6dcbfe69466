/*
 * Declares an empty scene singleton that adds nothing beyond the inherited Instance lookup.
 */
using UnityEngine;

public class LuckBar : Singleton<LuckBar>
{

}
