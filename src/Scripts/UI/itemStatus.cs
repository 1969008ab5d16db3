//Estado do item que o MoveObjectsUI carrega
public enum itemStatus {
    Desligado,
    Desligando,
    SeguindoTouch,
    SeguindoPlayer,
    Reset
}
