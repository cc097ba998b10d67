/*
 * Checks a pseudo and password against an account table on a MySQL server: verifyAccount, run as a
 * coroutine, starts the query in findAccount, polls it once per frame until it ends, then gives
 * the callback whether a row matched and its idPlayer.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using MySqlConnector;
using UnityEngine;

public class BDDReadAndWrite : MonoBehaviour
{
    [SerializeField]
    private string connectionString;

    /// <summary>
    /// Looks the account up without blocking the frames, then calls back with whether it exists
    /// and its id.
    /// </summary>
    public IEnumerator verifyAccount(string pseudo, string password, Action<bool, int> callback)
    {
        Task<object> query = findAccount(pseudo, password);
        while (!query.IsCompleted)
            yield return null;

        if (query.IsFaulted)
            Debug.Log(query.Exception.InnerException.Message);
        // A faulted query and a query with no matching row both give false and id 0; a fault is
        // logged first.
        bool found = query.IsCompletedSuccessfully && query.Result != null;
        callback(found, found ? Convert.ToInt32(query.Result) : 0);
    }

    private async Task<object> findAccount(string pseudo, string password)
    {
        using var connection = new MySqlConnection(connectionString);
        await connection.OpenAsync();
        using var command = new MySqlCommand("SELECT idPlayer FROM account WHERE pseudo = @pseudo AND password = SHA2(@password, 256)", connection);
        command.Parameters.AddWithValue("@pseudo", pseudo);
        command.Parameters.AddWithValue("@password", password);
        return await command.ExecuteScalarAsync();
    }
}
