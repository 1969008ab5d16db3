/// <summary>
/// Groups the enums TypeObj, Peso, Cor and Formato, which ChaveClass fields use.
/// </summary>
public class InfosItem
{
    public enum TypeObj { Objeto, Comida, Caminho, Cam_Cima, Madeira, Fogo, Cortante, Recipiente, Especial }
    public enum Peso { Peso1, Peso2, Peso3 }
    public enum Cor { Default, Marrom, Verde, Brilho }
    public enum Formato { Longo, Cilindro, Especial }
}
