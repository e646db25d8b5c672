/*
 * Runs console lines as Game commands until input ends or the game quits.
 */
using System;
using UnityEngine;

Game game = new Game();
Console.Write(game.Screen());
string line;
while (!Engine.quitRequested && (line = Console.ReadLine()) != null) Console.Write(game.Run(line));
