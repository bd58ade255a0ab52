/*
 * A LevelClass whose Start runs the base setup and then a coroutine that waits one second and
 * ends.
 */
using System.Collections;
using UnityEngine;
using DalriVex.Center;

public class LeveX : LevelClass
{
    public LeveX() : base()
    {		
    }
	
    protected override void Start ()
    {
        base.Start();
        
        StartCoroutine(GameScript());
    }
	
    IEnumerator GameScript()
    {
        yield return new WaitForSeconds(1f);


    }
}
