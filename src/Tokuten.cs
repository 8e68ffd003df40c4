/*
 * Sets the static Movie.moviePlayerMode flag to true; nothing here clears it.
 */
using UnityEngine;

public class Tokuten : MonoBehaviour
{
    public void SetMoviePlayerMode()
    {
        Movie.moviePlayerMode = true;
    }
}
