using UnityEngine;

//Contadores dos cadeados filhos deste objeto: encaixes certos e errados (CadeadoClass)
public class AnalyticsInfos : MonoBehaviour
{
    public int cadeadosCorretos;
    public int cadeadosIncorretos;
}
