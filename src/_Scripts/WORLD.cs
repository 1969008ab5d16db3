//Ordem de GameMaster.worlds, livrosAtivos, dos livros do pnWorldLivros e das musicas do SoundController (Van e o hub)
public enum WORLD
{
    Medieval,
    Dinossauro,
    Detetive,
    Fantasia,
    Piratas,
    Van
}
