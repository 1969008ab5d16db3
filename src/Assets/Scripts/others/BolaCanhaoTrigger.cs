using UnityEngine;

//Marca o cadeado onde se carrega a bola de canhao: o objeto encaixado fica preso dentro dele (CadeadoClass)
public class BolaCanhaoTrigger : MonoBehaviour
{
}
