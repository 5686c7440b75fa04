using System;
using UnityEngine;

/// <summary>
/// Classe stockage des intervalles pour leur serialization
/// </summary>
[Serializable]
public class Intervalle {

    //Début de l'intervalle
    public int debut;
    //Fin de l'intervalle  
    public int fin;
}
