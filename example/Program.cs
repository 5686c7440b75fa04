/*
 * Runs the test in the terminal. Each frame drains the keys pressed since the last one: arrows,
 * Escape and P become that frame's Input keys, while Enter, R, D and G call the scene scripts at
 * once. It then steps one frame, and stops when Pas reports a scene change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

// Plays the test from the terminal, at 50 frames a second, until the MENU scene is loaded.
Console.WriteLine("← → : réagir   Échap, P : pause   Entrée : bouton du panel   R : retour   D, G : explosion à droite, à gauche");
Hote hote = Hote.Construire();
Stopwatch horloge = Stopwatch.StartNew();
for (long frame = 1; ; frame++)
{
    List<KeyCode> touches = new List<KeyCode>();
    while (Console.KeyAvailable)
    {
        switch (Console.ReadKey(true).Key)
        {
            case ConsoleKey.LeftArrow: touches.Add(KeyCode.LeftArrow); break;
            case ConsoleKey.RightArrow: touches.Add(KeyCode.RightArrow); break;
            case ConsoleKey.Escape: touches.Add(KeyCode.Escape); break;
            case ConsoleKey.P: touches.Add(KeyCode.P); break;
            case ConsoleKey.Enter: hote.Cliquer(); break;
            case ConsoleKey.R: hote.joueur.retour(); break;
            case ConsoleKey.D: hote.asteroides.jouerExplosionDroite(); break;
            case ConsoleKey.G: hote.asteroides.jouerExplosionGauche(); break;
        }
    }
    if (hote.Pas(touches.ToArray()))
        break;
    // Sleeps until frame × 20 ms after the start, and late frames are not waited for, so the pace
    // catches up; for example, frame 10 is due at 200 ms, and with 185 ms elapsed the loop sleeps
    // 15 ms.
    int attente = (int)(frame * 1000 * Hote.PAS - horloge.ElapsedMilliseconds);
    if (attente > 0)
        Thread.Sleep(attente);
}
Console.WriteLine("Scène " + SceneManager.GetActiveScene().name + " chargée ; log et résultats dans " + Application.persistentDataPath);
