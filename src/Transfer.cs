/*
 * On start, loads the scene named by the DATABASE object's transferLevel; without that object
 * nothing loads.
 */
using UnityEngine;

public class Transfer: MonoBehaviour {

	private Database DB;
	
	void Start() {
		GameObject databaseobj = GameObject.Find("DATABASE");
		if (databaseobj != null){
            DB=databaseobj.GetComponent<Database>();
            UnityEngine.SceneManagement.SceneManager.LoadScene(DB.transferLevel);
        }
    }
}
