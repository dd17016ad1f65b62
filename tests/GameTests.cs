using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Snake_2._0.Tests
{
    /// <summary>
    /// Plays the built game as a player does: in a detached 80x40 tmux session on a server of the
    /// test's own, keys typed with send-keys and the screen read back with capture-pane.
    /// </summary>
    public class GameTests : IDisposable
    {
        // The preset small map, where the head starts at 16,8 moving right.
        const int W = 32;
        const int H = 16;

        string socket = "snake-test-" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            Tmux("kill-server");
        }

        [Fact]
        public void SettingsRejectUnknownAnswersAndHelpReturnsToTheSamePrompt()
        {
            Start();
            Send("huh", "Enter");
            WaitFor(s => s.Contains("Input invalid. Try again.\n---DIFFICULTY---"));
            Help("Type 3 for Hard");
            Send("2", "Enter");
            WaitFor(s => s.Contains("get harder"));
            Send("maybe", "Enter");
            WaitFor(s => s.Contains("Input invalid. Try again.\nWould you like the game to get harder?"));
            Help("get harder");
            Send("n", "Enter");
            WaitFor(s => s.Contains("small, medium, or large"));
            Send("huge", "Enter");
            WaitFor(s => s.Contains("Input invalid. Try again.\nWould you like the map to be small"));
            Help("small, medium, or large");
            Send("medium", "Enter");
            // The whole 50x25 board: full top and bottom rows, both side walls, nothing past it.
            string wall = new string('■', 50);
            WaitFor(s =>
            {
                string[] rows = s.Split('\n');
                return rows[0].TrimEnd() == wall && rows[24].TrimEnd() == wall && rows[25].Trim() == ""
                    && rows.Skip(1).Take(23).All(r => r.TrimEnd().Length == 50 && r[0] == '■' && r[49] == '■');
            });
        }

        [Fact]
        public void ReversingKeyIsIgnoredAndTheWallEndsTheRound()
        {
            // A berry straight above the start would be eaten on the way up, so such a round is
            // started again, on a new server since the old one may still be exiting.
            while (Berry(StartRound()) is { x: 16, y: < 8 })
            {
                Tmux("kill-server");
                socket += "-again";
            }
            Send("Left", "Up");
            WaitFor(s =>
            {
                Assert.False(Ended(s), "The snake did not go up:\n" + s);
                return Cells(s).Any(c => (c.colour == 'r' || c.colour == 'g') && c.y < 8);
            }, true);
            string screen = WaitFor(Ended);
            Assert.Contains("Game over, Score: 0\nPlay again?", screen);
            Send("n", "Enter");
            WaitFor(s => Tmux("list-sessions") == "");
        }

        [Fact]
        public void RunningIntoItselfEndsTheRound()
        {
            StartRound();
            WaitForHead(h => h.x >= 21);
            Send("Up");
            int upX = WaitForHead(h => h.y < 8).x;
            Send("Left");
            WaitForHead(h => h.x < upX);
            Send("Down");
            WaitFor(s =>
            {
                Assert.DoesNotContain(Cells(s), c => c.colour == 'r' && c.y > 8);
                return Ended(s);
            }, true);
        }

        [Fact]
        public void EatingScoresAndYesPlaysAgain()
        {
            var berry = Berry(StartRound()).Value;
            var last = (x: 16, y: 8);
            while (true)
            {
                string screen = WaitFor(s => Ended(s) || Head(s) is { } h && h != last, true);
                if (Ended(screen))
                    break;
                var head = Head(screen).Value;
                var dir = (x: Math.Sign(head.x - last.x), y: Math.Sign(head.y - last.y));
                last = head;
                var now = Berry(screen);
                // Once the berry has moved it was eaten; the snake then runs on into a wall.
                if (now != null && now != berry)
                    continue;
                var want = (x: Math.Sign(berry.x - head.x), y: Math.Sign(berry.y - head.y));
                // Keeps on while the move closes in on the berry, else turns across towards it
                // (upwards or leftwards when it lies straight behind).
                if ((dir.x != 0 && dir.x == want.x) || (dir.y != 0 && dir.y == want.y))
                    continue;
                if (dir.x != 0)
                    Send(want.y > 0 ? "Down" : "Up");
                else
                    Send(want.x > 0 ? "Right" : "Left");
            }
            string over = WaitFor(Ended);
            Assert.True(int.Parse(Regex.Match(over, @"Game over, Score: (\d+)").Groups[1].Value) >= 1, over);
            Send("y", "Enter");
            WaitFor(s => s.Contains("Play again?\ny\nType 'help' at any time for instructions!\n---DIFFICULTY---"));
        }

        // Asks for help at a prompt, then checks that Enter brings back the same prompt.
        void Help(string prompt)
        {
            Send("help", "Enter");
            WaitFor(s => s.Contains("Welcome to Snake!") && s.Contains("Press enter to continue..."));
            Send("Enter");
            WaitFor(s => s.Contains(prompt) && !s.Contains("Welcome to Snake!"));
        }

        // Starts the game, keeps every preset (easy, no speed-up, small) and returns the first
        // frame with the head on it, captured with colours.
        string StartRound()
        {
            Start();
            Send("Enter");
            WaitFor(s => s.Contains("get harder"));
            Send("Enter");
            WaitFor(s => s.Contains("small, medium, or large"));
            Send("Enter");
            return WaitFor(s => Head(s) != null, true);
        }

        void Start()
        {
            string game = Path.Combine(AppContext.BaseDirectory, "Snake.dll");
            Tmux("new-session", "-d", "-s", "game", "-x", "80", "-y", "40", "dotnet " + game);
            WaitFor(s => s.Contains("Type 3 for Hard"));
        }

        void Send(params string[] keys)
        {
            Tmux(new[] { "send-keys", "-t", "game" }.Concat(keys).ToArray());
        }

        bool Ended(string screen)
        {
            return screen.Contains("Game over, Score: ") && screen.Contains("Play again?");
        }

        // Polls the screen, with colours when asked, until seen holds, for at most a minute.
        string WaitFor(Func<string, bool> seen, bool colours = false)
        {
            var clock = Stopwatch.StartNew();
            string screen = "";
            while (clock.Elapsed < TimeSpan.FromMinutes(1))
            {
                screen = colours ? Tmux("capture-pane", "-p", "-e", "-t", "game") : Tmux("capture-pane", "-p", "-t", "game");
                if (seen(screen))
                    return screen;
                Thread.Sleep(20);
            }
            throw new TimeoutException("Not seen in time; the screen was:\n" + screen);
        }

        (int x, int y) WaitForHead(Func<(int x, int y), bool> seen)
        {
            return Head(WaitFor(s => Head(s) is { } h && seen(h), true)).Value;
        }

        // Every ■ on a screen captured with -e, with its colour: r red, g green, c cyan, or '.'.
        static IEnumerable<(int x, int y, char colour)> Cells(string screen)
        {
            string[] rows = screen.Split('\n');
            for (int y = 0; y < rows.Length; y++)
            {
                int x = 0;
                char colour = '.';
                foreach (Match m in Regex.Matches(rows[y], @"\x1b\[([0-9;]*)m|."))
                {
                    if (m.Groups[1].Success)
                    {
                        foreach (string code in m.Groups[1].Value.Split(';'))
                            colour = code switch { "31" or "91" => 'r', "32" or "92" => 'g', "36" or "96" => 'c', "0" or "" or "39" => '.', _ => colour };
                        continue;
                    }
                    if (m.Value == "■")
                        yield return (x, y, colour);
                    x++;
                }
            }
        }

        static (int x, int y)? Head(string screen)
        {
            return Cells(screen).Where(c => c.colour == 'r').Select(c => ((int x, int y)?)(c.x, c.y)).FirstOrDefault();
        }

        // The cyan cell inside the walls; the walls turn cyan too after the first frame.
        static (int x, int y)? Berry(string screen)
        {
            return Cells(screen).Where(c => c.colour == 'c' && c.x > 0 && c.x < W - 1 && c.y > 0 && c.y < H - 1)
                .Select(c => ((int x, int y)?)(c.x, c.y)).FirstOrDefault();
        }

        string Tmux(params string[] args)
        {
            var start = new ProcessStartInfo("tmux") { RedirectStandardOutput = true, RedirectStandardError = true, StandardOutputEncoding = Encoding.UTF8 };
            start.ArgumentList.Add("-L");
            start.ArgumentList.Add(socket);
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            using var tmux = Process.Start(start);
            string output = tmux.StandardOutput.ReadToEnd();
            tmux.WaitForExit();
            return output;
        }
    }
}
