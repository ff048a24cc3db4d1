using System.Collections.Generic;
using UnityEngine;
using Backend.Helper;

/// <summary>
/// Name tab of the edit user popup: one NameSelectRow per name source the player can take a
/// display name from. The game's own row offers a newly generated name; the Google Play row
/// offers the signed-in player's name when the account is linked. The row's change button sends
/// the name through AuthService.SetDisplayName; while that runs every row is disabled.
/// </summary>
public class NameSelectorHolder : ScreenBase
{
    /// <summary>
    /// One name source: the service, whether the player is connected to it, and the name it
    /// offers.
    /// </summary>
    public class RowData
    {
        public ServiceHelper.ExternalService type;
        public bool connected;
        public string name;
    }

    [Header("Name Selector")]
    public RectTransform rowHolder;
    public NameSelectRow rowPrefab;

    private List<NameSelectRow> rows = new List<NameSelectRow>();

    /// <summary>
    /// Rows are made on every show, so the names offered are current.
    /// </summary>
    public override void Show(bool instant = false)
    {
        base.Show(instant);
        BuildRows();
    }

    /// <summary>
    /// Also hides the tab, so the next opening of the popup shows it afresh.
    /// </summary>
    public override void CleanUp()
    {
        ClearRows();
        showing = false;
        base.CleanUp();
    }

    void BuildRows()
    {
        ClearRows();

        List<RowData> data = GetRowData();
        for (int i = 0; i < data.Count; i++)
        {
            NameSelectRow row = Instantiate(rowPrefab, rowHolder, false);
            row.SetData(data[i], DisableAllRows);
            rows.Add(row);
        }
    }

    List<RowData> GetRowData()
    {
        List<RowData> data = new List<RowData>();

        data.Add(new RowData
        {
            type = ServiceHelper.ExternalService.IxritecLegends,
            connected = true,
            name = UserHelper.CreateUsername()
        });

        bool googlePlayConnected = Backend.Services.AuthService.HasSocialAuthentication &&
                                   Backend.Services.AuthService.HasSocialConnection;
        data.Add(new RowData
        {
            type = ServiceHelper.ExternalService.GooglePlay,
            connected = googlePlayConnected,
            name = googlePlayConnected ? Social.localUser.userName : null
        });

        return data;
    }

    /// <summary>
    /// Only one name change may run at a time, so a row starting one disables them all.
    /// </summary>
    void DisableAllRows(bool disable)
    {
        for (int i = 0; i < rows.Count; i++)
        {
            if (rows[i] != null)
            {
                rows[i].DisableButton(disable);
            }
        }
    }

    void ClearRows()
    {
        for (int i = 0; i < rows.Count; i++)
        {
            if (rows[i] != null)
            {
                Destroy(rows[i].gameObject);
            }
        }
        rows.Clear();
    }
}
