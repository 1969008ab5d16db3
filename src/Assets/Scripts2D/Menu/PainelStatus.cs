//Indice do painel entre os filhos do painelMenu (UIController); None: nenhum painel aberto
public enum PainelStatus {
    Pause,
    Compra,
    NewGame,
    AgeRestrict,
    Splashscreen,
    None
}
