using System;

namespace SylaLix.Desktop.Core.Services.Utils.SecuredConnection.Ssh.Models;

/// <summary>
/// Parameters of linux shell terminal
/// </summary>
public class ShellParams
{
    /// <summary>
    /// Columns of the shell terminal
    /// </summary>
    /// <remarks>The default value is 80</remarks>
    /// <exception cref="ArgumentException">The number of columns is only set to a positive value</exception>
    public uint Columns
    {
        get => _columns;
        set
        {
            // The check runs before the assignment, so a rejected value leaves the previous column
            // count in place.
            CheckSize(value);
            _columns = value;
        }
    }

    /// <summary>
    /// Rows of the shell terminal
    /// </summary>
    /// <remarks>The default value is 24</remarks>
    /// <exception cref="ArgumentException">The number of rows is only set to a positive value</exception>
    public uint Rows
    {
        get => _rows;
        set
        {
            // As with Columns, a rejected value leaves the stored row count unchanged.
            CheckSize(value);
            _rows = value;
        }
    }

    private static void CheckSize(uint size)
    {
        // Because size is unsigned, this rejects only zero; any other value is accepted.
        if (size < 1)
            throw new ArgumentException("Terminal can't be empty-sized");
    }

    #region private fields

    /// <summary>
    /// Columns of the shell terminal
    /// <seealso cref="Columns"/>
    /// </summary>
    private uint _columns = 80;
    /// <summary>
    /// Rows of the shell terminal
    /// <seealso cref="Rows"/>
    /// </summary>
    private uint _rows = 24;

    #endregion
}
