/*
 * Runs a timed splash sequence, then opens the menu or tutorial scene. Start hides everything but
 * the first image and samples network reachability once. Update adds frame time to a timer and
 * picks a phase from it: fade the logo in, hold, fade it out, show the instruction panel, then
 * change scene once.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingController : MonoBehaviour
{
    public Image [] Image;
	
	public float timer; 
	public Transform loading;
	public Animator animator;
	bool call;
	public Image HeadphoneIcon;
	public Text Instruction, Loading;
	bool  checkInternet;
    // Start is called before the first frame update
    void Start() {
        GameSetting.ShowBanner = false;
        Instruction.enabled = false;
        Loading.enabled = false;
        timer = 0;
        HeadphoneIcon.enabled = false;
        Image[0].enabled = true;
        Image[1].enabled = false;
        Image[2].enabled = false;
        Image[3].enabled = false;
        animator.enabled = false;
        // Sampled only here, so a connection change during the splash does not alter the label.
        checkInternet = CheckInternet();
    }
    // Update is called once per frame
    void Update() {
        timer += Time.deltaTime;

        // Ranges use strict bounds, so a frame whose timer lands exactly on 3.5, 4 or 6.5 matches
        // no branch.
        if (timer>0 && timer<3.5f) {
            Image[1].enabled = true;

            // Alpha rises by 0.5 per second and stops at 1, so the logo reaches full opacity well
            // before the 3.5 s window ends.
            Image[1].transform.GetComponent<Image>().color += new Color(0, 0, 0, Mathf.Min(.5f * Time.deltaTime, 1 - Image[1].color.a));

        } else if (timer > 3.5f && timer < 4f) {
        }
        else if (timer > 4 && timer < 6.5f)
        {
            // At 0.6 per second, a fully opaque logo reaches zero alpha about 1.67 s into this 2.5
            // s window.
            Image[1].transform.GetComponent<Image>().color -= new Color(0, 0, 0, .6f * Time.deltaTime);
        }else if(timer>6.5f && timer<8f){
            Image[0].enabled = false;
            Image[1].enabled = false;
            Image[2].enabled = true;
            Image[3].enabled = true;
            HeadphoneIcon.enabled = true;
            animator.enabled = true;
            Instruction.enabled = true;
            Loading.enabled = true;
            // Reachable networks show the checking label; otherwise the loading label appears.
            if (checkInternet) {
                Loading.GetComponent<Text>().text = "Checking Data ... "; 
            }
            else {
                Loading.GetComponent<Text>().text = "Loading Data ... ";
            }
        } else if (timer > 8 && call == false) {
            // Set before the scene change so later frames past 8 s skip this branch.
            call = true;
            if (Singleton<DataManager>.Instance._UserData.passedtutorial) {
                Singleton<GameController>.Instance.ChangeScene("Menu");
 
                Singleton<DataManager>.Instance.GetDailyRewardData();
            
            } else {
                Singleton<GameController>.Instance.ChangeScene("Tutorial");
            }
        }
    }
    /// <summary>
    /// Reports true for carrier or local-area reachability, false when neither applies.
    /// </summary>
    bool CheckInternet() {

        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
            //mobile
            return true;
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
            //wifi
            return true;
        }
        else {
            //nothing
            return false;
        }
    }
}
