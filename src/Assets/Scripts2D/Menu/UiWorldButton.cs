using UnityEngine;
using UnityEngine.UI;

//Livro do pnWorldLivros (ou o btHub): leva o player ou um item para o seu mundo
public class UiWorldButton : MonoBehaviour {

    public Button bt_PnLivros;
    public GameObject newUnlocked;
    //ponto de chegada, filho da raiz do mundo (GameMaster.worlds)
    public Transform posWorld;
    public WORLD worldButton;

    public void PutMeInMyWorld(GameObject go) {
        Vector3 pos = posWorld.position;
        pos.z = go.transform.position.z;

        ChaveClass chaveClass = go.GetComponent<ChaveClass>();
        if (chaveClass) {
            //item: vai para a raiz do mundo; MoveObjectsUI.EndClick o coloca em posAtual e salva
            chaveClass.worldNow = worldButton;
            ChavePosition chavePosition = go.GetComponent<ChavePosition>();
            chavePosition.changingWorld = true;
            chavePosition.posAtual = pos;
            go.transform.parent = GameMaster.Instance.worlds[(int)worldButton].transform;
        } else {
            //player: fica fora dos mundos, so muda de lugar
            go.transform.position = pos;
        }
    }
}
