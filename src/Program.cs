/*
 * Runs a console Snake game. Three validated prompts set the frame delay, whether eating speeds
 * the game up, and the map size. A loop then repeats the same steps each tick: check collisions,
 * handle food, redraw, wait while reading keys, and move. The head is a separate Pixel, while the
 * snake list holds only body segments, oldest first, trimmed to snakelen. The delay speedCoef is
 * both the difficulty setting and the value hard mode lowers. After a death the player can answer
 * yes to rerun every prompt and start a new game, since all settings and game state are created
 * inside the outer loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Snake_2._0
{
    class Program
    {
        /// <summary>
        /// Each pass of the outer do-while is one full game, including its setup prompts; it ends
        /// unless the game-over prompt sets playAgain.
        /// </summary>
        static void Main(string[] args)
        {
            Console.Clear();
            string input;
            bool ok = false;
            bool playAgain;

            do
            {
                // Both flags must be reset here: a leftover true playAgain would keep restarting
                // games, and a leftover true ok would let the difficulty loop exit after an
                // invalid answer.
                playAgain = false;
                ok = false;
                Console.WriteLine("Type 'help' at any time for instructions!");

                //DIFFICULTY
                int speedCoef = 500;
                // Repeats until a valid answer sets ok; invalid input and help use continue, which
                // jumps to the while (!ok) test and so asks again.
                do
                {
                    Console.WriteLine("---DIFFICULTY---\n" +
                    "Type 1 for Easy\n" +
                    "Type 2 for Medium\n" +
                    "Type 3 for Hard");
                    try
                    {
                        input = Console.ReadLine();
                        // Only 1, 2, 3, empty, help and default pass, the last two compared in
                        // lowercase; blank and default keep 500 ms.
                        if (input != "1" && input != "2" && input != "3" && input != "" && input.ToLower() != "help" && input.ToLower() != "default")
                        {
                            Console.Clear();
                            Console.WriteLine("Input invalid. Try again.");
                            continue;
                        }
                        // speedCoef is the number of milliseconds each frame waits before the
                        // snake moves one cell: 500, 300 or 100, so Hard moves five times as often
                        // as Easy.
                        switch (input.ToLower())
                        {
                            case "1":
                                speedCoef = 500;
                                break;
                            case "2":
                                speedCoef = 300;
                                break;
                            case "3":
                                speedCoef = 100;
                                break;
                            case "help":
                                printHelp();
                                continue;
                            case "default":
                                break;
                            case "":
                                    break;

                        }
                        ok = true;
                    }
                    catch(Exception e)
                    {
                        // Any exception while reading or comparing the answer is reported; the
                        // code then waits for Enter, and the prompt repeats because ok is still
                        // false.
                        Console.WriteLine(e.Message + "\n Press enter to continue...");
                        Console.ReadLine();
                        Console.Clear();
                    }

                } while (!ok);
                // ok must be false again before the next prompt loop, since the difficulty loop
                // left it true.
                ok = false;

                //HARD GETTER
                bool hardmode = false;
                Console.Clear();
                do
                {
                    Console.WriteLine("Would you like the game to get harder? (y/n)");
                    try
                    {
                        input = Console.ReadLine();
                        // Accepts y or yes (hard mode on), n, no, empty, help and default; every
                        // check except the empty one compares the lowercased answer.
                        if (input.ToLower() != "y" && input.ToLower() != "n" && input.ToLower() != "yes" && input != "" && input.ToLower() != "no" && input.ToLower() != "help" && input.ToLower() != "default")
                        {
                            Console.Clear();
                            Console.WriteLine("Input invalid. Try again.");
                            continue;
                        }
                        switch (input.ToLower())
                        {
                            case "y":
                                hardmode = true;
                                break;
                            case "yes":
                                hardmode = true;
                                break;
                            case "n":
                                break;
                            case "no":
                                break;
                            case "help":
                                printHelp();
                                continue;
                            case "default":
                                break;
                            case "":
                                break;

                        }
                        ok = true;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message + "\n Press enter to continue...");
                        Console.ReadLine();
                        Console.Clear();
                    }

                } while (!ok);

                //MAP SIZE

                int W = 32;
                // W and H are the console columns and rows used for the whole board, including the
                // one-cell border on each edge; small is 32 by 16.
                int H = 16;

                ok = false;
                Console.Clear();
                do
                {
                    Console.WriteLine("Would you like the map to be small, medium, or large?");
                    try
                    {
                        input = Console.ReadLine();

                        if (input.ToLower() != "small" && input.ToLower() != "medium" && input.ToLower() != "large" && input.ToLower() != "default" && input.ToLower() != "help" && input != "")
                        {
                            Console.Clear();
                            Console.WriteLine("Input invalid. Try again.");
                            continue;
                        }
                        // Medium is 50 by 25 and large is 70 by 35; small, blank and default keep
                        // 32 by 16.
                        switch (input.ToLower())
                        {
                            case "small":
                                break;
                            case "medium":
                                W = 50;
                                H = 25;
                                break;
                            case "large":
                                W = 70;
                                H = 35;
                                break;
                            case "default":
                                break;
                            case "":
                                break;
                            case "help":
                                printHelp();
                                continue;

                        }
                        ok = true;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message + "\n Press enter to continue...");
                        Console.ReadLine();
                        Console.Clear();

                    }

                } while (!ok);
                // One Random instance serves the first food placement and every later one in this
                // game.
                Random rnd = new Random();

            
                //GAME INIT

                int score = 0;
                // snakelen is the number of body segments kept behind the head, not counting the
                // head itself.
                int snakelen = 5;
                bool died = false;
                // Resizing the console window is only attempted on Windows; elsewhere the board is
                // drawn into the window as it is.
                if (OperatingSystem.IsWindows())
                {
                    Console.WindowHeight = H;
                    Console.WindowWidth = W;
                }

 
                // The head starts at the center, for example (16, 8) on the small map, and is
                // tracked apart from the body list.
                Pixel player = new Pixel();
                player.xpos = W / 2;
                player.ypos = H / 2;
                player.pcolor = ConsoleColor.Red;

        
                // Direction is kept as one of four strings, and the game starts moving right.
                string dir="RIGHT";

                // Starts empty; the body fills in over the first ticks as each move appends the
                // previous head position.
                List<Pixel> snake = new List<Pixel>();

                Pixel food = new Pixel();
                ok = true;
                int xpos, ypos;
                do
                {
                    // The upper bound of Next is exclusive, so food lands in columns 1 to W-3 and
                    // rows 1 to H-3, for example x from 1 to 29 when the width is 32, which keeps
                    // it inside the border.
                    xpos = rnd.Next(1, W - 2);
                    ypos = rnd.Next(1, H - 2);
                    // Only the head needs checking here because the body is still empty.
                    if (xpos == player.xpos && ypos == player.ypos)
                        ok = false;
                    else
                        ok = true;

                } while (!ok);
                food.xpos = xpos;
                food.ypos=ypos;
                //----main loop---

                DateTime now = DateTime.Now;
                DateTime prev = DateTime.Now;

                // Each iteration is one tick; the only exits are the breaks in the death branch.
                while(true)//game over
                {
                

                    // Iterates over a copy of the body; any segment on the head's cell counts as a
                    // self-collision.
                    foreach(Pixel p in snake.ToArray())//collision
                    {
                        if (p.xpos == player.xpos && p.ypos == player.ypos)
                            died = true;
                    }

                    // Column 0, column W-1, row 0 and row H-1 are the border cells, so stepping
                    // onto any of them ends the game.
                    if (player.xpos == W - 1 || player.xpos == 0 || player.ypos == H - 1 || player.ypos == 0)
                        died = true;

                    if (died)
                    {
                        Console.SetCursorPosition(W / 5, H / 2);
                        Console.Clear();
                        Console.WriteLine("Game over, Score: " + score);
                        Console.WriteLine("Play again?");
                        input = Console.ReadLine();
                        // Only yes or y, in any case, starts another game; any other answer leaves
                        // playAgain false, so Main returns.
                        if (input.ToLower() == "yes" || input.ToLower() == "y")
                        {
                            playAgain = true;
                            break;
                        }
                        Console.SetCursorPosition(W / 5, H / 2 + 1);
                    
                        break;
                    }
                

                    if (food.xpos == player.xpos && food.ypos == player.ypos)//food collision
                    {
                        // Hard mode lowers the delay by 10 ms per berry until it reaches 10. All
                        // three start values are multiples of 10, so it lands exactly on 10; for
                        // example, Hard goes 100, 90, down to 10 after nine berries.
                        if (hardmode && speedCoef != 10)
                            speedCoef -= 10;
                        score++;
                        // Raising snakelen makes the next move skip the trim, so the body grows by
                        // one segment.
                        snakelen++;
                        do
                        {
                            ok = true;
                            xpos = rnd.Next(1, W - 2);
                            ypos = rnd.Next(1, H - 2);
                            // The new spot is rejected and drawn again while it lies on any body
                            // segment.
                            foreach(Pixel p in snake)
                            {
                                if (p.xpos == xpos && p.ypos == ypos)
                                    ok = false;
                            }
                        } while (!ok);
                        food.xpos = xpos;
                        food.ypos = ypos;
                    }


                    //draw
                    Console.Clear();

                    // The whole screen is cleared and redrawn each tick, with borders drawn in
                    // this order: top row, bottom row, left column, right column.
                    for (int i = 0; i < W; i++)
                    {
                        Console.SetCursorPosition(i, 0);
                        Console.Write("■");
                    }

                    for (int i = 0; i < W; i++)
                    {
                        Console.SetCursorPosition(i, H-1);
                        Console.Write("■");
                    }

                    for (int i = 0; i < H; i++)
                    {
                        Console.SetCursorPosition(0, i);
                        Console.Write("■");
                    }

                    for (int i = 0; i < H; i++)
                    {
                        Console.SetCursorPosition(W-1, i);
                        Console.Write("■");
                    }

                    // Body segments are drawn green, then the head in its own color, then the food
                    // in cyan on top.
                    Console.ForegroundColor = ConsoleColor.Green;
                    for (int i = 0;i< snake.Count(); i++ )
                    {
                        Console.SetCursorPosition(snake[i].xpos, snake[i].ypos);
                        Console.Write("■");
                    }

                    Console.SetCursorPosition(player.xpos, player.ypos);
                    Console.ForegroundColor = player.pcolor;
                    Console.Write("■");

                    Console.SetCursorPosition(food.xpos, food.ypos);
                    Console.ForegroundColor = ConsoleColor.Cyan;
                    Console.Write("■");
                    // Leaves the cursor at the top-left corner once drawing is done.
                    Console.SetCursorPosition(0, 0);

                    //move snake

                    prev = DateTime.Now;//time stuff
                

                    // Limits the player to one direction change per tick, so two quick turns
                    // cannot reverse the snake onto its own body before it moves.
                    bool oncePerFrame = false;//will fix input issue

                    while(true)
                    {
                    
                    
                    
                        now = DateTime.Now;
                    
                        // Busy-waits by polling the clock until more than speedCoef ms have passed
                        // since the frame was drawn; keys are read during this wait.
                        if (now.Subtract(prev).TotalMilliseconds > speedCoef)//delay length
                            break;
                    
                        if(Console.KeyAvailable)
                        {
                            // Reads the key without echoing it; non-arrow keys and any keys after
                            // the first accepted turn are consumed and ignored.
                            ConsoleKeyInfo inp = Console.ReadKey(true);

                            // A turn is refused when it is the direct opposite of the current
                            // direction.
                            if (inp.Key.Equals(ConsoleKey.UpArrow) && dir != "DOWN" && oncePerFrame==false)
                            {
                                dir = "UP";
                                oncePerFrame = true;
                            }

                            if (inp.Key.Equals(ConsoleKey.DownArrow) && dir != "UP" && oncePerFrame == false)
                            {
                                dir = "DOWN";
                                oncePerFrame = true;
                            }

                            if (inp.Key.Equals(ConsoleKey.LeftArrow) && dir != "RIGHT" && oncePerFrame == false)
                            {
                                dir = "LEFT";
                                oncePerFrame = true;
                            }

                            if (inp.Key.Equals(ConsoleKey.RightArrow) && dir != "LEFT" && oncePerFrame == false)
                            {
                                dir = "RIGHT";
                                oncePerFrame = true;
                            }


                        }
                    }
            
                //once no movement inputs allowed

                    //direction triggers
                    snake.Add(new Pixel(player.xpos, player.ypos));
                    // The old head cell was just appended to the end of the body, so the list runs
                    // from tail to neck. The head then moves one cell, with y decreasing upward
                    // because row 0 is the top.
                    switch (dir)
                    {
                        case "UP":
                            player.ypos--;
                            break;
                        case "DOWN":
                            player.ypos++;
                            break;
                        case "LEFT":
                            player.xpos--;
                            break;
                        case "RIGHT":
                            player.xpos++;
                            break;

                    }

                
                

                    // Drops the oldest segment once the body exceeds snakelen, so after the first
                    // few ticks it stays at snakelen. Collisions from this move are checked at the
                    // top of the next tick, before anything is drawn.
                    if (snake.Count() > snakelen) 
                        snake.RemoveAt(0);

                    }
            } while (playAgain);
        }

        /// <summary>
        /// Shows the rules and settings between short pauses, waits for Enter, then clears the
        /// screen so the calling prompt can be shown again.
        /// </summary>
        static void printHelp()
        {
            Console.Clear();
            Thread.Sleep(500);
            Console.WriteLine("Welcome to Snake!\n" +
                "Snake is easy to play, the goal is to grow as long as possible\n" +
                "to increase your score by collecting berries from around the map!\n-" +
                "Use the arrow keys to change direction\n-" +
                "Touch a berry to \"eat\" it and increase your score and length by 1\n" +
                "-If you run into yourself or a wall, you die!\n\n");
            Thread.Sleep(500);

            Console.WriteLine("---SETTINGS---\n" +
                "-Increasing the difficulty of the game increases the starting " +
                "speed of the snake\n" +
                "   -default speed is easy\n" +
                "-Using the \"gets harder\" setting makes the snake go faster as you collect" +
                " more berries\n" +
                "   -this is turned off by default\n" +
                "-Choose various map sizes!\n" +
                "   -small by default\n" +
                "-Typing \"default\" or leaving the entry blank for any setting" +
                " will leave it at the default!" +
                "Press enter to continue...");
            Console.ReadLine();
            Console.Clear();
            Thread.Sleep(500);
        }
    }
}
