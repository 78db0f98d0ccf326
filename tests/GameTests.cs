using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Plays the scene "Game" that the start builds, with input fed as the start feeds it.</summary>
public class GameTests {
    static List<T> All<T>() => Engine.objects.SelectMany(g => g.GetComponents<T>()).ToList();
    static T Find<T>() => All<T>().First();
    static Transform PlayerAt => Find<Player>().transform;
    static int Health() => (int)typeof(Countdown).GetField("curHealth", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Find<Countdown>());

    [Fact]
    public void Job1TitleFlashesAndNothingStartsBeforeFire1() {
        Program.Start();
        Text title = Find<FlashText>().GetComponent<Text>();
        List<float> alphas = new List<float>();
        for (int i = 0; i < 20; i++) {
            Program.Play("0.02");
            alphas.Add(title.color.a);
        }
        Assert.All(alphas.Zip(alphas.Skip(1), (a, b) => b - a), step => Assert.Equal(0.1f, System.Math.Abs(step), 0.001f));
        Assert.Contains(alphas, a => a < 0.15f);
        Assert.Contains(alphas, a => a > 0.85f);

        string screen = Program.Play("3");
        Assert.Contains("\"Time: 0\"", screen);
        Assert.Contains("\"Best Time: " + PlayerPrefs.GetFloat("score", 0) + "\"", screen);
        Assert.Empty(All<Tree>());
        Assert.Empty(All<Enemy>());

        screen = Program.Play("1 Fire1");
        Assert.DoesNotContain("press Fire1", screen);
        Assert.Contains("\"Time: 0.98", screen);
        Assert.Equal(10, All<Tree>().Count);
    }
}
