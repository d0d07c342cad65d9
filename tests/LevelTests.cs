/*
 * Runs the level scene under fixed random seeds and checks what the game shows and stores. Each
 * test seeds Unity's generator and loads the level through Play, then steps the game with Run
 * commands such as waits, touches and GameManager calls. It reads the results from scene objects,
 * PlayerPrefs and printed output. The level opens with time stopped, so a test has to call
 * GameManager.PauseGame before any wait moves the score or the enemies.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class LevelTests : Session
{
    // Known rolls: seed 16 shows enemies on pieces 2, 3, 5 and 7 and coins on piece 7, with no
    // barrier; seed 2 shows coins on piece 2 and a barrier on piece 4.
    const int Plain = 16, Barrier = 2;

    /// <summary>
    /// Looked up again on each use, so after GameManager.Replay it returns whatever GameManager the
    /// scene then holds.
    /// </summary>
    static GameManager Manager => Find<GameManager>("GameManager");

    /// <summary>
    /// Seeding before the load is what makes the road rolls described for Plain and Barrier repeat
    /// from run to run; commands run only after the level is up.
    /// </summary>
    static void Play(int seed, params string[] commands)
    {
        UnityEngine.Random.InitState(seed);
        Run("Menu.PlayLevel test");
        Run(commands);
    }

    /// <summary>
    /// Road pieces are children of the spawned prefab clone named Road0, Road1 and so on; the tests
    /// read indexes 0 to 7.
    /// </summary>
    static Transform Piece(int index) => GameObject.Find("GamePrefab(Clone)").transform.Find("Road" + index);

    static bool Shows(Transform piece, string name) => piece.Find(name).gameObject.activeSelf;

    /// <summary>
    /// Looks only at direct children of the piece, and counts one as a spawn when it is active and
    /// its name is one of the coin, sign, enemy or biker objects.
    /// </summary>
    static bool Spawns(Transform piece) => piece.Cast<Transform>().Any(c => c.gameObject.activeSelf
        && new[] { "Coin", "Sign1", "Sign2", "EnemyRight", "EnemyLeft", "BikerRight", "BikerLeft" }.Contains(c.name));

    [Fact]
    public void TheLevelOpensPausedAndPauseFlipsIt()
    {
        Play(Plain);
        // Level 2 is the level scene; it opens at time scale 0 with the resume image up, and each
        // PauseGame call swaps the scale and the image.
        Assert.True(Application.loadedLevel == 2 && Time.timeScale == 0 && Shown("ResumeImage") && !Shown("PauseImage"));
        Run("GameManager.PauseGame");
        Assert.True(Time.timeScale == 1 && Shown("PauseImage") && !Shown("ResumeImage"));
        Run("GameManager.PauseGame");
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void TheScoreGrowsFiveMetersASecondWhileTheRiderLives()
    {
        PlayerPrefs.SetFloat("BestScore", 12);
        // The first wait passes while time is stopped, so the score stays 0; after PauseGame, two
        // seconds give about 10 meters, which is 5 meters a second.
        Play(Plain, "wait 1");
        Assert.Equal(0, Manager.MetersScore);
        Run("GameManager.PauseGame", "wait 2");
        Assert.InRange(Manager.MetersScore, 9.9f, 10.1f);
        // At about 10 meters the score is still under the stored best of 12, so the text is plain;
        // one more second brings it to about 15 and the number turns gold.
        Assert.Equal("Score:\n" + (int)Manager.MetersScore + " meters", Find<Text>("Score").text);
        Run("wait 1");
        Assert.Equal("Score:\n<color=#FFD965FF>" + (int)Manager.MetersScore + " meters</color>", Find<Text>("Score").text);
        // Once the rider hits an enemy, the score stays the same through a further second.
        Run("touch EnemyRight");
        float score = Manager.MetersScore;
        Run("wait 1");
        Assert.Equal(score, Manager.MetersScore);
    }

    [Fact]
    public void EachPieceShowsARoadAndAlternatingLamps()
    {
        Play(Plain);
        // Eight pieces are checked: Fonar1 shows on pieces 0 and 4, Fonar2 on 2 and 6, and the
        // first two pieces carry no spawns.
        for (int i = 0; i < 8; i++)
        {
            var piece = Piece(i);
            Assert.True(Shows(piece, "RoadMain") ^ Shows(piece, "RoadCross"));
            Assert.Equal(i % 4 == 0, Shows(piece, "Fonar1"));
            Assert.Equal(i % 4 == 2, Shows(piece, "Fonar2"));
            Assert.True(piece.Find("HousesLeft").Cast<Transform>().Count(h => h.gameObject.activeSelf) <= 1);
            Assert.False(i < 2 && Spawns(piece));
        }
    }

    [Fact]
    public void ABarrierShowsTheRailAndStopsSpawnsUntilTheRiderCrossesIt()
    {
        Play(Barrier);
        var piece = Piece(4);
        Assert.True(Shows(piece, "RoadRail") && Shows(piece, "ShlagbaumLeft"));
        // A barrier piece swaps the road and both house rows for the rail.
        Assert.False(Shows(piece, "RoadMain") || Shows(piece, "RoadCross") || Shows(piece, "HousesLeft") || Shows(piece, "HousesRight"));
        Assert.True(Manager.dontSpawnEnemies);
        Assert.True(Spawns(Piece(2)));
        // Piece 2 rolled before the barrier still has coins, while none of pieces 4 to 7 carries a
        // spawn; touching the rail clears the flag.
        Assert.DoesNotContain(Enumerable.Range(4, 4), i => Spawns(Piece(i)));
        Run("touch RoadRail");
        Assert.False(Manager.dontSpawnEnemies);
    }

    [Fact]
    public void EnemiesRideOnWhileTimeRunsAndGoAtTheRemover()
    {
        Play(Plain);
        var biker = GameObject.Find("BikerRight");
        foreach (var part in new[] { "WheelsFront", "WheelsBack", "Frame" })
            Assert.Single(biker.transform.Cast<Transform>(), c => c.name.StartsWith(part) && c.gameObject.activeSelf);
        float z = biker.transform.position.z;
        Run("wait 1");
        Assert.Equal(z, biker.transform.position.z);
        // With time running, one second moves the biker about 20 units along z.
        Run("GameManager.PauseGame", "wait 1");
        Assert.InRange(biker.transform.position.z - z, 19.9f, 20.1f);
        // The remover is kept 14 units ahead of the player.
        Assert.Equal(GameObject.Find("Player").transform.position.z + 14, GameObject.Find("EnemyRemove").transform.position.z);
        Run("touch BikerRight EnemyRemove");
        // A biker touched by the remover is no longer among the engine's active objects.
        Assert.DoesNotContain(biker, Engine.Active());
    }

    [Fact]
    public void ATouchedCoinIsCollected()
    {
        PlayerPrefs.SetInt("CoinCount", 40);
        Play(Plain);
        var coin = GameObject.Find("Coin");
        Run("touch Coin");
        Assert.False(coin.activeSelf);
        Assert.Equal(1, Manager.CoinsCount);
        // The stored total of 40 goes up by the one coin to 41, and the coin counter appears.
        Assert.Equal(41, PlayerPrefs.GetInt("CoinCount"));
        Assert.True(Shown("CoinIcon"));
        Assert.Equal("x  1", Find<Text>("CoinText").text);
    }

    [Fact]
    public void HittingAnEnemyEndsTheRunWithANewBest()
    {
        PlayerPrefs.SetInt("CoinCount", 40);
        PlayerPrefs.SetFloat("BestScore", 2);
        // One running second brings the score to about 5 meters, which beats the stored best of 2,
        // so the fail menu reports a new best and stores the score in its place.
        Play(Plain, "GameManager.PauseGame", "wait 1", "touch Coin", "touch EnemyRight");
        Assert.True(Shown("FailMenu") && !Shown("Score") && !Shown("ButtonPause") && !Shown("ButtonMenu"));
        Assert.Equal("NEW BEST SCORE:\n<color=#FFD965FF><I>" + (int)Manager.MetersScore + " M</I></color>\n\nPrevious:\n<i><color=#FFD965FF>2 M</color></i>"
            + "\n\nCollected:\n<i><color=#FFD965FF>1 coins</color></i>\nTotal:\n<i><color=#FFD965FF>41 coins</color></i>", Find<Text>("FailMenuText").text);
        Assert.Equal(Manager.MetersScore, PlayerPrefs.GetFloat("BestScore"));
        // The death count starts at 0 and goes up by one, and a first death offers no coin
        // doubling.
        Assert.Equal(1, PlayerPrefs.GetInt("AdvCount"));
        Assert.False(Shown("DoubleCoinButton"));
    }

    [Fact]
    public void ARunUnderTheBestKeepsIt()
    {
        PlayerPrefs.SetFloat("BestScore", 1000);
        Play(Plain, "touch EnemyRight");
        // Time is never started, so the run ends at 0 M and the stored best of 1000 stays.
        Assert.StartsWith("SCORE:\n<I><color=#FFD965FF>0 M</color></I>\n\nBest:\n<i><color=#FFD965FF>1000 M", Find<Text>("FailMenuText").text);
        Assert.Equal(1000, PlayerPrefs.GetFloat("BestScore"));
    }

    [Theory]
    [InlineData(3, true, true)]
    [InlineData(2, true, false)]
    [InlineData(3, false, false)]
    public void DoubleCoinsAreOfferedWithCoinsOnTheFourthDeathOfACycle(int advCount, bool collect, bool offered)
    {
        PlayerPrefs.SetInt("AdvCount", advCount);
        // Starting counts of 3 make this the fourth death, and the offer appears only when a coin
        // was collected in the run; a starting count of 2 gets no offer even with a coin.
        Play(Plain, collect ? "touch Coin" : "", "touch EnemyRight");
        Assert.Equal(offered, Shown("DoubleCoinButton"));
    }

    [Fact]
    public void TheEighthDeathPlaysAnAdAndRestartsTheCount()
    {
        PlayerPrefs.SetInt("AdvCount", 7);
        Play(Plain, "GameManager.PauseGame");
        // Count 7 becomes 8 on this death; the ad prints only between 0.3 and 0.4 seconds after
        // the hit, and the count is then back at 0.
        Assert.DoesNotContain("ad video", Printed("touch EnemyRight", "wait 0.3"));
        Assert.Equal(8, PlayerPrefs.GetInt("AdvCount"));
        Assert.Contains("ad video: Finished", Printed("wait 0.1"));
        Assert.Equal(0, PlayerPrefs.GetInt("AdvCount"));
    }

    [Fact]
    public void AFinishedAdDoublesTheRunsCoins()
    {
        PlayerPrefs.SetInt("CoinCount", 40);
        PlayerPrefs.SetInt("AdvCount", 3);
        // The run collected one coin, 40 becomes 41, and a finished ad doubles the run's coins to
        // 2, giving 42; the fail menu text switches to green.
        Play(Plain, "touch Coin", "touch EnemyRight", "GameManager.DoubleCoins");
        Assert.False(Shown("DoubleCoinButton"));
        Assert.Equal(42, PlayerPrefs.GetInt("CoinCount"));
        Assert.EndsWith("<color=#acff53>2 coins</color></i>\nTotal:\n<i><color=#acff53>42 coins</color></i>", Find<Text>("FailMenuText").text);
    }

    [Theory]
    [InlineData(ShowResult.Skipped)]
    [InlineData(ShowResult.Failed)]
    public void AnUnfinishedAdChangesNoCoins(ShowResult result)
    {
        PlayerPrefs.SetInt("CoinCount", 40);
        PlayerPrefs.SetInt("AdvCount", 3);
        // The ad result is a static setting read by the ad calls; a skipped or failed ad leaves
        // the total at 41.
        Advertisement.result = result;
        Play(Plain, "touch Coin", "touch EnemyRight", "GameManager.DoubleCoins");
        Assert.Equal(41, PlayerPrefs.GetInt("CoinCount"));
        Assert.Contains("41 coins", Find<Text>("FailMenuText").text);
    }

    [Fact]
    public void ReplayStartsANewRun()
    {
        PlayerPrefs.SetInt("CoinCount", 40);
        // The barrier roll is used so the run can end by touching ShlagbaumLeft after a coin and
        // one running second.
        Play(Barrier, "GameManager.PauseGame", "touch Coin", "wait 1", "touch ShlagbaumLeft");
        var old = GameObject.Find("GamePrefab(Clone)");
        Run("GameManager.Replay");
        // Replay leaves exactly one clone root, a new one, and the manager's player points into
        // it.
        var copy = Assert.Single(Engine.roots, r => r.name == "GamePrefab(Clone)");
        Assert.NotSame(old, copy);
        Assert.Same(copy.transform.Find("Player").gameObject, Manager._Player);
        Assert.True(Shown("Score") && Shown("ButtonPause") && !Shown("FailMenu"));
        // The run counters reset, and the starting coins take the stored total of 41 that includes
        // the coin just collected.
        Assert.Equal((0, 41, false), (Manager.CoinsCount, Manager.StartCoinsCount, Manager.dontSpawnEnemies));
        // Moving the player to z 100 shows that the remover follows at 114, and the score gains
        // about 5 meters, so time runs after a replay.
        Manager._Player.transform.position = new Vector3(0, 0, 100);
        Run("wait 1");
        Assert.Equal(114, GameObject.Find("EnemyRemove").transform.position.z);
        Assert.InRange(Manager.MetersScore, 4.9f, 5.1f);
    }

    [Fact]
    public void TheMenuButtonLeavesTheLevelWithTimeRunning()
    {
        // Level 1 is the menu, and leaving the level sets time back to 1.
        Play(Plain, "GameManager.ChangeLevel menu");
        Assert.Equal(1, Application.loadedLevel);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ShareSendsAPictureOfTheScreenWithTheScore()
    {
        Play(Plain, "GameManager.PauseGame", "wait 2");
        // Share is seen only through printed Android intent calls: the action, the text holding
        // the whole meters, and the subject.
        string printed = Printed("GameManager.ShareGame");
        Assert.Contains("startActivity(android.content.Intent [setAction(ACTION_SEND)", printed);
        Assert.Contains("putExtra(EXTRA_TEXT, I rode my bike for " + (int)Manager.MetersScore + " meters", printed);
        Assert.Contains("putExtra(EXTRA_SUBJECT, My last score)", printed);
        // The picture path is taken from the file URL in the printed text, and the file's first
        // four bytes must match the opening of the PNG signature.
        string picture = Regex.Match(printed, @"file://(\S+\.png)").Groups[1].Value;
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(picture).Take(4));
    }
}
