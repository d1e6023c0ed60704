/*
 * Shows one blueprint row in a list and runs its actions. Init finds the child nodes and wires the
 * button handlers. SetBlueprintResult then acts on the entry's status: for Downloading it
 * subscribes to the workshop item and starts a download, for WorkshopBrowsing it fetches the
 * preview image over HTTP, and for Local or FullyLoaded it hands the blueprint to SetBlueprint.
 * Refresh rebuilds every label, texture and button state from the stored BlueprintResult and
 * CloudStatus, so each handler that changes those fields calls it afterwards. Process is called
 * every frame to finish downloads and show hover tooltips, and cloud uploads run off the main
 * thread and return through a deferred call.
 */
using Godot;
using Steamworks;
using Steamworks.Ugc;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Atomcraft;
public partial class UIBlueprintEntry : Control
{
    // The image of the blueprint
    private TextureRect TextureRect;

    // The identity (name) of the blueprint
    private LocalizedLabel LabelIdentity;

    // The author of the blueprint
    private LocalizedLabel LabelAuthor;

    // The last edit time of the blueprint
    private LocalizedLabel LabelLastEdited;

    // The description of the blueprint
    private LocalizedLabel LabelDescription;

    // Visible if this blueprint is built-in
    private Control BuiltInYes;

    // Visible if this blueprint is NOT built-in
    private Control BuiltInNo;

    // Visible if this blueprint is NOT built-in AND the local player can edit (their author name == Blueprint author)
    private Control Edit;

    /// <summary>
    /// Icon set from the blueprint's GetStatusTexture in Refresh; it is looked up under BuiltIn/No,
    /// so it is only seen when that container is visible.
    /// </summary>
    private TextureRect TextureRectOnDiskStatus;

    /// <summary>
    /// Shows the texture GetCloudStatusTexture returns for the current CloudStatus; hidden for
    /// built-in blueprints and in the Downloading and WorkshopBrowsing states.
    /// </summary>
    private TextureRect TextureRectInCloudStatus;

    /// <summary>
    /// Shown together with the cloud status icon, and only for non-built-in blueprints in the
    /// loaded branch of Refresh.
    /// </summary>
    private TextureRect TextureRectInCloud;

    /// <summary>
    /// Child of BuiltInNo; Refresh shows and enables it only for an editable blueprint whose disk
    /// status is neither OnDisk nor BuiltIn.
    /// </summary>
    private TextureButton TextureButtonSaveToDisk;

    /// <summary>
    /// Refresh shows and enables it only when CloudStatus is NotInCloud and the blueprint has no
    /// SteamId.
    /// </summary>
    private TextureButton TextureButtonSaveToCloud;

    // Visible if the local player can edit this blueprint (their author name == Blueprint author)
    private TextureButton TextureButtonEdit;

    /// <summary>
    /// Visible only for non-built-in blueprints whose status is OnDisk; pressing it removes the
    /// blueprint from memory and disk.
    /// </summary>
    private TextureButton TextureButtonDelete;

    /// <summary>
    /// Covers the entry; pressing assigns the loaded blueprint to the current blueprint bar slot,
    /// or starts a workshop download when no blueprint is loaded yet.
    /// </summary>
    private Button Button;
    /// <summary>
    /// Created in Init instead of in the scene and reused for every preview fetch; starting a new
    /// fetch cancels the one before.
    /// </summary>
    private HttpRequest HttpRequestPreviewImage;
    /// <summary>
    /// URL of the last requested preview; used to skip repeat requests for the same URL and to drop
    /// responses that no longer match the entry's workshop item.
    /// </summary>
    string PendingPreviewImageUrl;

    /// <summary>
    /// What the entry currently shows: Status picks the branch taken in SetBlueprintResult and
    /// Refresh, and Blueprint is null while a workshop item is only browsed or downloading.
    /// </summary>
    private BlueprintResult BlueprintResult;

    /// <summary>
    /// Cloud state drawn by Refresh. SetBlueprint sets it, an upload start sets it to Uploading,
    /// and OnPublishResult sets it to InCloud or NotInCloud.
    /// </summary>
    private BlueprintCloudStatus CloudStatus;


    /// <summary>
    /// Must run before any other member, because every handler and Refresh uses the node fields
    /// filled here; it returns this so creation and setup can be chained. Node paths are relative
    /// to this control, so the scene must contain these children.
    /// </summary>
    public UIBlueprintEntry Init()
    {
        TextureRect = GetNode<TextureRect>("TextureRect");
        // Labels start with an empty key; Refresh later sets their Text directly.
        LabelIdentity = GetNode<LocalizedLabel>("LabelIdentity").Init("");
        LabelAuthor = GetNode<LocalizedLabel>("LabelAuthor").Init("");
        LabelLastEdited = GetNode<LocalizedLabel>("LabelLastEdited").Init("");
        LabelDescription = GetNode<LocalizedLabel>("LabelDescription").Init("");
        TextureRectInCloud = GetNode<TextureRect>("TextureRectInCloud");
        TextureRectInCloudStatus = GetNode<TextureRect>("TextureRectInCloudStatus");

        BuiltInYes = GetNode<Control>("BuiltIn/Yes");
        BuiltInNo = GetNode<Control>("BuiltIn/No");
        Edit = GetNode<Control>("Edit");

        // These nodes live under BuiltIn/No, so they share its visibility on top of their own.
        TextureRectOnDiskStatus = BuiltInNo.GetNode<TextureRect>("TextureRectOnDiskStatus");
        TextureButtonSaveToDisk = BuiltInNo.GetNode<TextureButton>("TextureButtonSaveToDisk");
        TextureButtonSaveToDisk.Pressed += OnTextureButtonSaveToDiskPressed;

        TextureButtonSaveToCloud = GetNode<TextureButton>("TextureButtonSaveToCloud");
        TextureButtonSaveToCloud.Pressed += OnTextureButtonSaveToCloudPressed;

        TextureButtonEdit = Edit.GetNode<TextureButton>("TextureButtonEdit");
        TextureButtonEdit.Pressed += OnTextureButtonEditPressed;

        TextureButtonDelete = GetNode<TextureButton>("TextureButtonDelete");
        // After removal, the whole list is rebuilt through BlueprintWindow instead of refreshing
        // this entry.
        TextureButtonDelete.Pressed += () =>
        {
            if (BlueprintResult.Blueprint == null)
            {
                GD.PrintErr("No blueprint assigned to this entry. Cannot delete.");
                return;
            }
            Blueprints.RemoveLocallyAndOnDisk(BlueprintResult.Blueprint.Id);
            BlueprintWindow.RefreshBlueprintsList();
        };

        Button = GetNode<Button>("Button");
        Button.Pressed += OnButtonPressed;

        // An HttpRequest node has to be in the tree to run, so it is added as a child before any
        // fetch can happen.
        HttpRequestPreviewImage = new HttpRequest();
        AddChild(HttpRequestPreviewImage);
        HttpRequestPreviewImage.RequestCompleted += OnPreviewImageRequestCompleted;

        return this;
    }

    /// <summary>
    /// Clears the picture while a new download is in flight. An empty URL only clears the picture
    /// and forgets the pending URL, so the next fetch of any URL is not skipped.
    /// </summary>
    private void FetchPreviewImage(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            TextureRect.Texture = null;
            PendingPreviewImageUrl = null;
            return;
        }

        // The same URL is already requested, so the running request or the loaded image is kept
        // instead of restarting.
        if (url == PendingPreviewImageUrl)
        {
            return;
        }

        PendingPreviewImageUrl = url;
        TextureRect.Texture = null;

        // One HttpRequest node runs one request at a time, so any earlier download is cancelled
        // before the new one starts.
        HttpRequestPreviewImage.CancelRequest();

        var error = HttpRequestPreviewImage.Request(url);
        // A start failure is only logged; the URL stays recorded as pending.
        if (error != Error.Ok)
        {
            GD.PrintErr($"Failed to start preview image request for {url}: {error}");
        }
    }

    /// <summary>
    /// Drops responses once the entry has left WorkshopBrowsing or shows an item whose preview URL
    /// differs from the one requested, for example when the entry was given another item while a
    /// download was running.
    /// </summary>
    private void OnPreviewImageRequestCompleted(long result, long responseCode, string[] headers, byte[] body)
    {
        if (BlueprintResult.Status != UIBlueprintEntryStatus.WorkshopBrowsing)
        {
            return;
        }

        var workshopItem = BlueprintResult.WorkshopItem;
        if (!workshopItem.HasValue || workshopItem.Value.PreviewImageUrl != PendingPreviewImageUrl)
        {
            return;
        }

        // Needs both a successful transport result and HTTP 200; for example, a 404 with a Success
        // result is logged and the texture stays null.
        if (result != (long)HttpRequest.Result.Success || responseCode != 200)
        {
            GD.PrintErr($"Preview image download failed. result={result} code={responseCode}");
            return;
        }

        // The body is decoded as PNG only; any other format fails here and leaves the picture
        // empty.
        var image = new Image();
        var error = image.LoadPngFromBuffer(body);
        if (error != Error.Ok)
        {
            GD.PrintErr($"Failed to decode preview image: " + error);
            return;
        }

        TextureRect.Texture = ImageTexture.CreateFromImage(image);
    }

    private void OnButtonPressed()
    {
        if (BlueprintResult.Blueprint == null)
        {
            // This is a workshop blueprint that has not been downloaded yet. Start the download.
            OnDownloadButtonPressed();
            return;
        }

        Inventory.BlueprintBarHUD.AssignBlueprintToCurrentSlot(BlueprintResult.Blueprint);
    }

    /// <summary>
    /// Opens BlueprintWindow's edit panel for the loaded blueprint; with no blueprint it logs and
    /// does nothing.
    /// </summary>
    private void OnTextureButtonEditPressed()
    {
        GD.Print("Edit button pressed!");

        if (BlueprintResult.Blueprint == null)
        {
            GD.PrintErr("No blueprint assigned to this entry. Cannot open edit panel.");
            return;
        }

        BlueprintWindow.OpenEditPanel(BlueprintResult.Blueprint);
    }

    /// <summary>
    /// Saves through the blueprint's own SaveBlueprintToDisk, then refreshes so the disk status
    /// icon, the save button and the delete button match the new status.
    /// </summary>
    private void OnTextureButtonSaveToDiskPressed()
    {
        GD.Print("Save to disk button pressed!");

        if (BlueprintResult.Blueprint == null)
        {
            GD.PrintErr("No blueprint assigned to this entry. Cannot save.");
            return;
        }

        BlueprintResult.Blueprint.SaveBlueprintToDisk();
        Refresh();
    }

    /// <summary>
    /// An upload needs the blueprint to exist on disk, because UploadBlueprintToCloud copies its
    /// file out of the blueprints folder.
    /// </summary>
    private void OnTextureButtonSaveToCloudPressed()
    {
        GD.Print("Save to cloud button pressed!");

        if (BlueprintResult.Blueprint == null)
        {
            GD.PrintErr("No blueprint assigned to this entry. Cannot save.");
            return;
        }

        if (!Blueprints.IsOnDisk(BlueprintResult.Blueprint.Id))
        {
            GD.PrintErr("Cannot save blueprint to cloud. Blueprint is not saved to disk.");
            return;
        }

        GD.Print("Saving blueprint to cloud...");

        // The upload runs on a worker thread while the state is set to Uploading right away, so
        // the cloud button hides before the submit finishes. OnPublishResult sets the state from
        // the result on the main thread.
        Task.Run(UploadBlueprintToCloud);

        CloudStatus = BlueprintCloudStatus.Uploading;
        Refresh();
    }

    /// <summary>
    /// Reached on the main thread through the deferred call at the end of UploadBlueprintToCloud;
    /// any result other than OK sets NotInCloud, so Refresh can offer the cloud button again.
    /// </summary>
    private void OnPublishResult(PublishResult result)
    {
        GD.Print("Publish result received");
        GD.Print($"Result: {result.Result}");

        if (result.Result == Steamworks.Result.OK)
        {
            GD.Print("Workshop item published successfully");
        }
        else
        {
            GD.PrintErr($"Workshop publish failed: {result.Result}");
        }
        CloudStatus = result.Result == Steamworks.Result.OK ? BlueprintCloudStatus.InCloud : BlueprintCloudStatus.NotInCloud;
        Refresh();
    }

    /// <summary>
    /// Builds a staging folder for the Workshop: it copies the blueprint file into a
    /// workshop_upload_ folder named after the blueprint, renders the blueprint texture to
    /// thumbnail.png there, then submits a new public community file with that folder as content
    /// and the PNG as preview. The folder is deleted afterwards, and the result goes back to the
    /// main thread.
    /// </summary>
    private async void UploadBlueprintToCloud()
    {
        string blueprintFilePath = BlueprintResult.Blueprint.GetFilePath();
        GD.Print($"Uploading blueprint to cloud from file path: {blueprintFilePath}");

        GD.Print(SteamClient.IsValid ? "SteamClient is valid" : "SteamClient is not valid");
        GD.Print(SteamClient.SteamId != 0 ? $"SteamClient SteamId: {SteamClient.SteamId}" : "SteamClient SteamId is 0");

        // Only the file name from GetFilePath is kept, and the copy source is rebuilt under this
        // folder; for example, a path ending in other/ship becomes the user data folder plus
        // /Blueprints/ship.
        string blueprintsDir = Path.Combine(
            OS.GetUserDataDir() + "/Blueprints/"
        );
        // The staging folder is named from the blueprint's Name, so two blueprints with the same
        // name stage into the same folder.
        string tempDir = Path.Combine(blueprintsDir, "workshop_upload_" + BlueprintResult.Blueprint.Name);

        // Declared outside try so that finally can pass it on even when an exception skips the
        // submit; in that case it keeps its default value.
        PublishResult result = default;
        try
        {
            Directory.CreateDirectory(tempDir);
            GD.Print("Created temp directory for workshop upload: " + tempDir);

            var fileName = Path.GetFileName(blueprintFilePath);
            var sourcePath = Path.Combine(blueprintsDir, fileName);
            var destPath = Path.Combine(tempDir, fileName);

            GD.Print($"Copying blueprint file to temp directory for workshop upload. Source: {sourcePath}, Destination: {destPath}");
            // Overwrite is true so that a file left from an earlier staging under the same name
            // does not make the copy throw.
            File.Copy(sourcePath, destPath, true);
            GD.Print($"Copied blueprint file to temp directory for workshop upload: {destPath}");

            Image texture = BlueprintResult.Blueprint.CreateTexture().GetImage();
            // The thumbnail comes from the same CreateTexture render that Refresh shows in the
            // entry, converted to 8-bit RGBA before it is saved.
            texture.Convert(Image.Format.Rgba8);

            string thumbnailPath = Path.Combine(tempDir, "thumbnail.png");
            texture.SavePng(thumbnailPath);
            GD.Print($"Generated thumbnail for workshop upload at path: {thumbnailPath}");

            GD.Print($"Submitting blueprint to Steam Workshop {Game.SteamAppId} with title: {BlueprintResult.Blueprint.Name}");

            // NewCommunityFile with no existing item id means each submit creates a new Workshop
            // item; the content is the whole staging folder, which holds both the blueprint copy
            // and thumbnail.png.
            var editor = Editor.NewCommunityFile
                .ForAppId((AppId)Game.SteamAppId)
                .WithTitle(BlueprintResult.Blueprint.Name)
                .WithDescription(BlueprintResult.Blueprint.Description)
                .WithPreviewFile(thumbnailPath)
                .WithContent(tempDir)
                .WithPublicVisibility();

            // Awaiting here makes finally run only after Steam answers, so the folder is not
            // deleted while the submit may still be reading it.
            result = await editor.SubmitAsync();

            GD.Print($"Publish Result: {result.Result}");
            GD.Print($"FileId: {result.FileId}");
            GD.Print($"Agreement needed: {result.NeedsWorkshopAgreement}");

            if (result.Result == Steamworks.Result.OK)
            {
                GD.Print("Publish succeeded");
            }
            else
            {
                GD.PrintErr("Publish failed");
            }
        }
        catch (System.Exception e)
        {
            GD.PrintErr($"Publish failed: {e.Message}");
        }
        finally
        {
            // Runs on success, on failure and after an exception.
            if (Directory.Exists(tempDir)) Directory.Delete(tempDir, true);
            GD.Print($"Cleaned up temp directory: {tempDir}");
            // OnPublishResult changes fields and nodes, so it is queued on the main thread with
            // CallDeferred instead of being called from the worker thread.
            Callable.From(() => OnPublishResult(result)).CallDeferred();
        }
    }

    /// <summary>
    /// Passes a language change on to each of the four labels.
    /// </summary>
    public void OnLocalizationChanged()
    {
        LabelIdentity.OnLocalizationChanged();
        LabelAuthor.OnLocalizationChanged();
        LabelLastEdited.OnLocalizationChanged();
        LabelDescription.OnLocalizationChanged();
    }

    /// <summary>
    /// Stores the result, then acts on its Status. Downloading subscribes to the workshop item if
    /// needed and asks Steam for a high-priority download, and Process notices when it finishes.
    /// FullyLoaded and Local both go through SetBlueprint, which records InCloud or NotInCloud.
    /// WorkshopBrowsing starts the preview fetch. Refresh runs at the end unless the not-logged-on
    /// check returns early.
    /// </summary>
    public void SetBlueprintResult(BlueprintResult blueprintResult)
    {
        BlueprintResult = blueprintResult;

        if (BlueprintResult.Status == UIBlueprintEntryStatus.Downloading)
        {
            if (BlueprintResult.WorkshopItem.HasValue)
            {
                if (!SteamClient.IsLoggedOn)
                {
                    GD.PrintErr("Cannot download workshop item because SteamClient is not logged on.");
                    // Returning here skips Refresh, so the widgets keep their old look even though
                    // the stored status is already Downloading.
                    return;
                }

                GD.Print("Starting download for workshop item: " + BlueprintResult.WorkshopItem.Value.Id.ToString());

                var item = BlueprintResult.WorkshopItem.Value;

                // This is required for the Steam Overlay to show "Subscribed" and be enable the "Download" button!
                if (!item.IsSubscribed)
                {
                    GD.Print($"Not subscribed to workshop item {item.Id}, subscribing now...");
                    item.Subscribe();
                }
                else
                {
                    GD.Print($"Already subscribed to workshop item {item.Id}");
                }

                // A false return is only logged; the status stays Downloading and Process keeps
                // checking the item.
                var started = item.Download(highPriority: true);

                if (!started)
                {
                    GD.PrintErr("Failed to start download for workshop item: " + item.Id.ToString());
                }
            }
            else
            {
                GD.PrintErr("BlueprintResult is in Downloading state but has no workshop item assigned.");
            }
        }
        else if (BlueprintResult.Status == UIBlueprintEntryStatus.FullyLoaded)
        {
            if (BlueprintResult.Blueprint != null)
            {
                GD.Print("Setting blueprint for fully loaded blueprint result: " + BlueprintResult.Blueprint.Name);
                SetBlueprint(BlueprintResult.Blueprint, BlueprintCloudStatus.InCloud);
            }
            else
            {
                GD.PrintErr("BlueprintResult is in FullyLoaded state but has no blueprint assigned.");
            }
        }
        else if (BlueprintResult.Status == UIBlueprintEntryStatus.Local)
        {
            if (BlueprintResult.Blueprint != null)
            {
                GD.Print("Setting blueprint for local blueprint result: " + BlueprintResult.Blueprint.Name);
                SetBlueprint(BlueprintResult.Blueprint, BlueprintCloudStatus.NotInCloud);
            }
            else
            {
                GD.PrintErr("BlueprintResult is in Local state but has no blueprint assigned.");
            }
        }
        else if (BlueprintResult.Status == UIBlueprintEntryStatus.WorkshopBrowsing)
        {
            if (BlueprintResult.WorkshopItem.HasValue)
            {
                Item item = BlueprintResult.WorkshopItem.Value;

                GD.Print("Showing workshop browsing preview for item: " + item.Id.ToString());
                FetchPreviewImage(item.PreviewImageUrl);
            }
            else
            {
                GD.PrintErr("BlueprintResult is in WorkshopBrowsing state but has no workshop item assigned.");
            }
        }

        Refresh();
    }

    /// <summary>
    /// Replaces the stored result with a FullyLoaded one for this blueprint and keeps any workshop
    /// item. For example, a Local result becomes FullyLoaded with CloudStatus NotInCloud, so later
    /// Refresh calls take the loaded branch.
    /// </summary>
    private void SetBlueprint(Blueprint blueprint, BlueprintCloudStatus cloudStatus)
    {
        BlueprintResult = new BlueprintResult()
        {
            Blueprint = blueprint,
            Status = UIBlueprintEntryStatus.FullyLoaded,
            WorkshopItem = BlueprintResult.WorkshopItem
        };
        CloudStatus = cloudStatus;

        Refresh();
    }

    /// <summary>
    /// Has three branches by Status. Downloading hides every action and shows only a translated
    /// downloading title. WorkshopBrowsing shows the item's title, owner, update time and
    /// description, and leaves the picture to the HTTP fetch. Any other status needs a blueprint
    /// and sets each control from it and from CloudStatus.
    /// </summary>
    public void Refresh()
    {
        if (BlueprintResult.Status == UIBlueprintEntryStatus.Downloading)
        {
            LabelIdentity.Text = Tr("BLUEPRINT_DOWNLOADING");
            LabelAuthor.Text = "";
            LabelLastEdited.Text = "";
            LabelDescription.Text = "";
            TextureRect.Texture = null;

            BuiltInYes.Visible = false;
            BuiltInNo.Visible = false;

            Edit.Visible = false;

            TextureButtonSaveToDisk.Visible = false;
            TextureButtonSaveToDisk.Disabled = true;

            TextureButtonSaveToCloud.Visible = false;
            TextureButtonSaveToCloud.Disabled = true;
            TextureRectInCloud.Visible = false;
            TextureRectInCloudStatus.Visible = false;

            TextureButtonDelete.Visible = false;
        }
        else if (BlueprintResult.Status == UIBlueprintEntryStatus.WorkshopBrowsing)
        {
            // Reads Value without a HasValue check, so this branch expects SetBlueprintResult to
            // have been given a workshop item for this status.
            Item item = BlueprintResult.WorkshopItem.Value;

            LabelIdentity.Text = item.Title;
            LabelAuthor.Text = item.Owner.Name;
            // Uses the same minute-precision format as the loaded branch.
            LabelLastEdited.Text = item.Updated.ToString("yyyy-MM-dd HH:mm");
            LabelDescription.Text = item.Description;

            BuiltInYes.Visible = false;
            BuiltInNo.Visible = false;
            Edit.Visible = false;
            TextureButtonSaveToDisk.Visible = false;
            TextureButtonSaveToDisk.Disabled = true;
            TextureButtonSaveToCloud.Visible = false;
            TextureButtonSaveToCloud.Disabled = true;
            TextureRectInCloud.Visible = false;
            TextureRectInCloudStatus.Visible = false;
            TextureButtonDelete.Visible = false;
        }
        else
        {
            if (BlueprintResult.Blueprint == null)
            {
                GD.PrintErr("No blueprint assigned to this entry. Cannot refresh.");
                return;
            }

            TextureRect.Texture = BlueprintResult.Blueprint.CreateTexture();

            LabelIdentity.Text = BlueprintResult.Blueprint.Name;
            LabelAuthor.Text = BlueprintResult.Blueprint.Author;
            LabelLastEdited.Text = BlueprintResult.Blueprint.LastEdited.ToString("yyyy-MM-dd HH:mm");
            LabelDescription.Text = BlueprintResult.Blueprint.Description;

            bool isBuiltIn = BlueprintResult.Blueprint.IsBuiltIn;
            BuiltInYes.Visible = isBuiltIn;
            BuiltInNo.Visible = !isBuiltIn;

            // Only a non-built-in blueprint whose Author equals the local player's saved name
            // exactly is editable.
            bool canEdit = false;
            if (isBuiltIn)
            {
                canEdit = false;
            }
            else if (BlueprintResult.Blueprint.Author == Game.LocalPlayerSaveData.PlayerName)
            {
                canEdit = true;
            }

            TextureRectOnDiskStatus.Texture = BlueprintResult.Blueprint.GetStatusTexture();

            var onDiskStatus = BlueprintResult.Blueprint.GetBlueprintStatus();
            // Save to disk appears only for an editable blueprint whose status is not OnDisk or
            // BuiltIn, for example LocalOnly or OnDiskUnsavedChanges on the player's own
            // blueprint.
            if (onDiskStatus == BlueprintStatus.OnDisk || onDiskStatus == BlueprintStatus.BuiltIn || !canEdit)
            {
                TextureButtonSaveToDisk.Visible = false;
                TextureButtonSaveToDisk.Disabled = true;
            }
            else
            {
                TextureButtonSaveToDisk.Visible = true;
                TextureButtonSaveToDisk.Disabled = false;
            }

            // Delete is offered only for saved, non-built-in blueprints; a LocalOnly blueprint has
            // no file to remove.
            TextureButtonDelete.Visible = onDiskStatus == BlueprintStatus.OnDisk && !isBuiltIn;

            if (isBuiltIn)
            {
                TextureButtonSaveToCloud.Visible = false;
                TextureButtonSaveToCloud.Disabled = true;

                TextureRectInCloud.Visible = false;
                TextureRectInCloudStatus.Visible = false;
            }
            else
            {
                bool canSaveToCloud = false;
                // The cloud button shows only for NotInCloud with no SteamId. A blueprint loaded
                // from the Workshop gets its SteamId in Process, so it never offers an upload, and
                // any other CloudStatus value also leaves this false.
                if ((CloudStatus == BlueprintCloudStatus.InCloud || CloudStatus == BlueprintCloudStatus.Uploading) || isBuiltIn || BlueprintResult.Blueprint.SteamId != null)
                {
                    canSaveToCloud = false;
                }
                else if (CloudStatus == BlueprintCloudStatus.NotInCloud)
                {
                    canSaveToCloud = true;
                }

                TextureButtonSaveToCloud.Visible = canSaveToCloud;
                // The cloud icons stay visible for every non-built-in blueprint even when the
                // button is hidden, so the status texture still shows the state.
                TextureRectInCloud.Visible = true;
                TextureRectInCloudStatus.Visible = true;
                TextureRectInCloudStatus.Texture = BlueprintResult.Blueprint.GetCloudStatusTexture(CloudStatus);
                TextureButtonSaveToCloud.Disabled = canSaveToCloud ? false : true;
            }

            Edit.Visible = canEdit;
            TextureButtonEdit.Disabled = !canEdit;
        }
    }


    /// <summary>
    /// Switches the entry to Downloading for its workshop item, dropping any blueprint, and runs
    /// SetBlueprintResult to subscribe and start the download; presses during a download return
    /// early.
    /// </summary>
    private void OnDownloadButtonPressed()
    {
        if (BlueprintResult.Status == UIBlueprintEntryStatus.Downloading)
        {
            GD.Print("Install button pressed but blueprint is already downloading.");
            return;
        }
        if (!BlueprintResult.WorkshopItem.HasValue)
        {
            GD.PrintErr("Install button pressed but no workshop item is assigned to this entry.");
            return;
        }

        Item item = BlueprintResult.WorkshopItem.Value;
        BlueprintResult = new BlueprintResult()
        {
            Blueprint = null,
            Status = UIBlueprintEntryStatus.Downloading,
            WorkshopItem = item
        };
        SetBlueprintResult(BlueprintResult);
    }



    /// <summary>
    /// The frame delta is not used. Entries not visibly inside BlueprintsPanel.BlueprintsList
    /// return at once, so they neither check downloads nor show tooltips.
    /// </summary>
    public void Process(float delta)
    {
        if (!Utils.VisiblyContains(BlueprintsPanel.BlueprintsList, this))
        {
            return;
        }

        if (BlueprintResult.Status == UIBlueprintEntryStatus.Downloading && BlueprintResult.WorkshopItem.HasValue)
        {
            Item item = BlueprintResult.WorkshopItem.Value;

            GD.Print($"{item.Id} amt={item.DownloadAmount} bytes={item.DownloadBytesDownloaded} totalbytes={item.DownloadBytesTotal}");

            // Installed with no update pending means the files are in item.Directory. Only the
            // first blueprint loaded from there is used, and its Steam owner and id are set so
            // Refresh hides the upload button. If the folder gives none, the entry stays
            // Downloading and is checked again next frame.
            if (item.IsInstalled && item.NeedsUpdate == false)
            {
                GD.Print("Workshop item download complete for item: " + item.Id.ToString());

                // The item is downloaded, load the blueprint from disk and update the UI entry
                List<Blueprint> result = FileManager.LoadBlueprintsFromDirectory(item.Directory);
                if (result != null && result.Count > 0)
                {
                    result[0].SteamOwner = item.Owner;
                    result[0].SteamId = item.Owner.Id;
                    SetBlueprint(result[0], BlueprintCloudStatus.InCloud);
                }
            }
        }

        // Each button's rect is in its parent's coordinates, so the mouse position is taken
        // relative to that parent: BuiltInNo for the disk button, Edit for the edit button, and
        // this control for the direct children.
        if (TextureButtonSaveToDisk.GetRect().HasPoint(BuiltInNo.GetLocalMousePosition()))
        {
            if (BlueprintResult.Blueprint != null)
            {
                BlueprintStatus status = BlueprintResult.Blueprint.GetBlueprintStatus();
                string text = null;

                // Each disk status maps to its own translation key; a status not listed here shows
                // no tooltip.
                if (status == BlueprintStatus.LocalOnly)
                {
                    text = Tr("BLUEPRINT_STATUS_LOCAL_ONLY");
                }
                else if (status == BlueprintStatus.OnDisk)
                {
                    text = Tr("BLUEPRINT_STATUS_ON_DISK");
                }
                else if (status == BlueprintStatus.OnDiskUnsavedChanges)
                {
                    text = Tr("BLUEPRINT_STATUS_ON_DISK_UNSAVED_CHANGES");
                }
                else if (status == BlueprintStatus.BuiltIn)
                {
                    text = Tr("BLUEPRINT_STATUS_BUILT_IN");
                }

                if (text != null)
                {
                    Gameplay.Tooltip.Show(text, GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
                }
            }
        }
        if (TextureButtonSaveToCloud.GetRect().HasPoint(GetLocalMousePosition()))
        {
            if (BlueprintResult.Blueprint != null)
            {
                // NotInCloud gets a tooltip only for non-built-in blueprints; InCloud and
                // Uploading get theirs regardless.
                if (CloudStatus == BlueprintCloudStatus.NotInCloud && !BlueprintResult.Blueprint.IsBuiltIn)
                {
                    Gameplay.Tooltip.Show(Tr("BLUEPRINT_CLOUD_STATUS_NOT_IN_CLOUD"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
                }
                else if (CloudStatus == BlueprintCloudStatus.InCloud)
                {
                    Gameplay.Tooltip.Show(Tr("BLUEPRINT_CLOUD_STATUS_IN_CLOUD"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
                }
                else if (CloudStatus == BlueprintCloudStatus.Uploading)
                {
                    Gameplay.Tooltip.Show(Tr("BLUEPRINT_CLOUD_STATUS_UPLOADING"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
                }
            }
        }
        if (TextureButtonEdit.GetRect().HasPoint(Edit.GetLocalMousePosition()))
        {
            if (BlueprintResult.Blueprint != null)
            {
                // The edit tooltip checks more than Refresh's canEdit does: the Author must match
                // Game.LocalProfile's name and the blueprint's SteamId must equal the signed-in
                // Steam user's id.
                bool isSteamOwner = BlueprintResult.Blueprint.SteamId.HasValue && BlueprintResult.Blueprint.SteamId.Value == SteamClient.SteamId;
                if (BlueprintResult.Blueprint.Author == Game.LocalProfile.PlayerName && !BlueprintResult.Blueprint.IsBuiltIn && isSteamOwner)
                {
                    Gameplay.Tooltip.Show(Tr("BLUEPRINT_EDIT_BUTTON"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
                }
            }
        }
        if (TextureButtonDelete.GetRect().HasPoint(GetLocalMousePosition()))
        {
            if (BlueprintResult.Blueprint != null)
            {
                // The delete tooltip uses an existing translation key from the player menu.
                Gameplay.Tooltip.Show(Tr("MENU_DELETEPLAYER_BUTTON_ERASE"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
            }
        }
    }
}
