/*
 * Holds a grid position and color, used for the snake's head, body segments and food.
 */
using System;

namespace Snake_2._0
{
    class Pixel
    {
        public int xpos { get; set; }
        public int ypos { get; set; }
        public ConsoleColor pcolor { get; set; }


        public Pixel(int x, int y)
        {
            xpos = x;
            ypos = y;
        }

        public Pixel()
        {

        }

    }
}
