using Xunit;
using Xunit.Abstractions;

public class ExploreTests : GameTest
{
    readonly ITestOutputHelper output;
    public ExploreTests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void Menu()
    {
        Returning();
        Start();
        Wait(9);
        output.WriteLine(Show());
        Do("click nBtnShopping");
        Wait(1);
        output.WriteLine(Show());
        Do("click Music/SongScrollRect/SongScrollView/JustBe/SongPlay");
        Wait(3);
        output.WriteLine(Show());
        Play(() => Piano.panelGamewin.activeSelf || Piano.panelGameover.activeSelf || Piano.panelRewind.activeSelf);
        Wait(3);
        output.WriteLine(Show());
    }
}
