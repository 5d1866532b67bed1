using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        // The start as the program runs it: Awake and Start set up rooms, games and the platform,
        // then the app store's "not entitled" answer quits the game, OnApplicationQuit included.
        [Fact]
        public void StartSetsUpTheGameThenQuitsWhenNotEntitled()
        {
            Scene.Build(entitled: false);
            ChessVisualization visualization = Scene.Find<ChessVisualization>();
            Player.Load();
            Scene.Run(1f);

            Assert.True(Player.HasQuit);
            for (int square = 0; square < 64; square++)
            {
                ChessConstants.PieceColor expected = square < 16 ? ChessConstants.PieceColor.White
                    : square >= 48 ? ChessConstants.PieceColor.Black : ChessConstants.PieceColor.NoColor;
                Assert.Equal(expected, visualization.GetChessPieceColor(square));
            }
            Assert.Equal(ChessConstants.PieceType.Queen, visualization.GetChessPieceType(3));
            // OnApplicationQuit stopped the analytics and closed the chess game.
            Assert.False(DeltaDNA.DDNA.Instance.HasStarted);
            Assert.False(visualization.gameObject.activeSelf);
        }
    }
}
