/*
 * Drives a lobby's top panel. Outside a game it hides the panel's own image and shows two
 * background images. In a game it hides those backgrounds, sets a shared ad flag, and lets Escape
 * toggle the panel and its children while the server has connections. ShowPanel switches tabs and
 * picks a multiplayer game mode by tab index.
 */
using UnityEngine;
using UnityEngine.UI;        //Require for UI elements
using UnityEngine.Networking;

namespace Prototype.NetworkLobby
{
    public class LobbyTopPanel : MonoBehaviour
    {
        public bool isInGame = false;

        public GameObject[] tabs;
        public Image bgImage2;
        public Image bgImage3;
        

        protected Image panelImage;                 //keep track of the panel image for hidding and showing
        protected bool isDisplayed = true;          // was the panel displayed when game started

        // Use this for initialization
        void Start()
        {
            panelImage = GetComponent<Image>();
        }

        private void Update()
        {
            
            if (!isInGame)
            {
                // isInGame is false here, so this always disables the panel image.
                panelImage.enabled = isInGame;
                bgImage2.enabled = !isInGame;
                bgImage3.enabled = !isInGame;
                return;
            }
                
            AdsController.MULTIAD = true;
            bgImage2.enabled = false;
            bgImage3.enabled = false;
            // Toggling needs at least one server connection.
            if (UnityEngine.Networking.NetworkServer.connections.Count > 0 && Input.GetKeyUp(KeyCode.Escape))
            {
                ToggleVisibility(!isDisplayed);
            }
        }

        public void ToggleVisibility(bool visible)
        {
            isDisplayed = visible;

            // Iterating a Transform yields only its direct children.
            foreach (Transform t in transform)
            {
                t.gameObject.SetActive(isDisplayed);
            }

            if (panelImage != null)
            {
                panelImage.enabled = isDisplayed;
            }
        }

        public void ShowPanel(int panelNo)
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].SetActive(false);
            }

            // panelNo must index into tabs; values above 2 show a tab but leave the game mode
            // unchanged.
            tabs[panelNo].SetActive(true);
            if (panelNo == 0)
                GameController.GAMEMODE = GAMEMODES.MULTILAN;
            else if (panelNo == 1)
                GameController.GAMEMODE = GAMEMODES.MULTIMANUAL;
            else if (panelNo == 2)
                GameController.GAMEMODE = GAMEMODES.MULTIINTERNET;
        }
    }
}
