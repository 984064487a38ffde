/*
 * Copies CustomObjectShapeDTO data into the local TempCustomObjectShapes table and downloads each
 * shape's available and parked images into Images\CustomObjectShapes under the application path.
 * SaveCustomObjectShapes maps the DTOs to entities. It then inserts ids that are not yet stored or
 * copies values onto the stored row, and fetches any image file that is missing from disk.
 * GetShapeImagePath builds each target path and throws when the name resolves outside that folder.
 * Image failures are logged per item and the loop goes on, while a database failure ends the
 * batch.
 */
using TelreVo.Common;
using TelreVo.DTO;
using BriraDor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Data.Entity.Infrastructure;

namespace TelreVo.DAO
{
    class CustomObjectShapeDAO: BaseDA
    {
        /// <summary>
        /// Method to save CustomObjectShapes to local database
        /// </summary>
        public bool SaveCustomObjectShapes(IList<CustomObjectShapeDTO> customObjectShapeData)
        {
            // Becomes true when any image or database error is logged; false means everything
            // succeeded.
            bool isErrorsOccured = false;
            int customObjectShapeId = 0;
            TempCustomObjectShapes customObjectShape = null;
            string availableImageUrl = string.Empty;
            string parkedImageUrl = string.Empty;
            using (var controller = new Controller())
            {
                // Ids are read once before the loop. The insert-or-update choice below checks this
                // snapshot, not rows added during this call.
                var existingCustomObjectShapeIdList = controller.PTDB.TempCustomObjectShapes.Select(m => m.CustomObjectShapeId).ToArray();
                try
                {
                    // Change detection stays off while entities are added and edited. It is turned
                    // back on just before SaveChanges so that edits to tracked rows are picked up
                    // when saving.
                    controller.PTDB.Configuration.AutoDetectChangesEnabled = false;
                    // The mapped list keeps the DTO order. The index x below relies on that order
                    // to read each item's image URLs, which are not copied onto the entity.
                    var itemList = customObjectShapeData.Select(shapeDto => new TempCustomObjectShapes
                    {
                        CustomObjectShapeId = shapeDto.customObjectShapeId,
                        CustomObjectShapeCode = shapeDto.customObjectShapeCode,
                        CustomObjectShapeName = shapeDto.customObjectShapeName,
                        Comments = shapeDto.comments,
                        CustomAvailableObjectShapeImageName = shapeDto.customAvailableObjectShapeImageName,
                        CustomParkedObjectShapeImageName = shapeDto.customParkedObjectShapeImageName,
                        CustomObjectIsTable=shapeDto.customObjectIsTable,
                        IsActive = shapeDto.isActive,
                        IsDeleted = shapeDto.isDeleted
                    }).ToList();

                    // x pairs itemList[x] with customObjectShapeData[x]; for example, the third
                    // entity reads its URLs from the third DTO.
                    int x = 0;
                    foreach (var item in itemList)
                    {
                        customObjectShapeId = item.CustomObjectShapeId;
                        availableImageUrl = customObjectShapeData[x].customAvailableObjectShapeImageUrl;
                        parkedImageUrl = customObjectShapeData[x].customParkedObjectShapeImageUrl;
                        x++;
                        if (!existingCustomObjectShapeIdList.Contains(item.CustomObjectShapeId))
                        {
                            controller.PTDB.TempCustomObjectShapes.Add(item);
                        }
                        else
                        {
                            // For an existing id, the values go onto the row loaded from the
                            // context, and the mapped item is not attached.
                            customObjectShape = controller.PTDB.TempCustomObjectShapes.Where(m => m.CustomObjectShapeId == item.CustomObjectShapeId).FirstOrDefault();
                            if (customObjectShape != null)
                            {
                                customObjectShape.CustomObjectShapeId = item.CustomObjectShapeId;
                                customObjectShape.CustomObjectShapeCode = item.CustomObjectShapeCode;
                                customObjectShape.CustomObjectShapeName = item.CustomObjectShapeName;
                                customObjectShape.Comments = item.Comments;
                                customObjectShape.CustomAvailableObjectShapeImageName = item.CustomAvailableObjectShapeImageName;
                                customObjectShape.CustomParkedObjectShapeImageName = item.CustomParkedObjectShapeImageName;
                                customObjectShape.CustomObjectIsTable = item.CustomObjectIsTable;
                                customObjectShape.IsActive = item.IsActive;
                                customObjectShape.IsDeleted = item.IsDeleted;
                            }
                        }
                        // This inner catch keeps a failed download or a bad image name from
                        // stopping the loop. The flag is set, the shape's data is still saved, and
                        // the remaining items go on.
                        try
                        {
                            // A download needs a non-empty shape name and URL. A file already at
                            // the target path is kept, so a changed image under the same file name
                            // is not fetched again.
                            if (!string.IsNullOrEmpty(item.CustomObjectShapeName) && !string.IsNullOrEmpty(availableImageUrl))
                            {
                                if (!Directory.Exists(Path.Combine(ApplicationVariables.ApplicationPath, "Images\\CustomObjectShapes")))
                                {
                                    Directory.CreateDirectory(Path.Combine(ApplicationVariables.ApplicationPath, "Images\\CustomObjectShapes"));
                                }
                                // A null or empty image name, or one that leads outside the
                                // folder, makes GetShapeImagePath throw, and the inner catch logs
                                // it.
                                string availableImagePath = GetShapeImagePath(Path.Combine(ApplicationVariables.ApplicationPath, "Images\\CustomObjectShapes"), item.CustomAvailableObjectShapeImageName);
                                if (!File.Exists(availableImagePath))
                                {
                                    using (WebClient client = new WebClient())
                                    {
                                        client.DownloadFile(availableImageUrl, availableImagePath);
                                    }
                                }
                            }

                            // The parked image follows the same rules, using its own URL and file
                            // name.
                            if (!string.IsNullOrEmpty(item.CustomObjectShapeName) && !string.IsNullOrEmpty(parkedImageUrl))
                            {
                                if (!Directory.Exists(Path.Combine(ApplicationVariables.ApplicationPath, "Images\\CustomObjectShapes")))
                                {
                                    Directory.CreateDirectory(Path.Combine(ApplicationVariables.ApplicationPath, "Images\\CustomObjectShapes"));
                                }
                                string parkedImagePath = GetShapeImagePath(Path.Combine(ApplicationVariables.ApplicationPath, "Images\\CustomObjectShapes"), item.CustomParkedObjectShapeImageName);
                                if (!File.Exists(parkedImagePath))
                                {
                                    using (WebClient client = new WebClient())
                                    {
                                        client.DownloadFile(parkedImageUrl, parkedImagePath);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            isErrorsOccured = true;
                            AppLog.Error("CustomObjectShapeDAO", "SaveCustomObjectShapes(1)", "Error in record - CustomObjectShapeID: " + customObjectShapeId + ", Error Message: " + ex.ToString(), "");
                        }
                    }

                    controller.PTDB.Configuration.AutoDetectChangesEnabled = true;
                    // All inserts and updates are written together. A failure here is logged with
                    // the id of the last item in the loop.
                    controller.PTDB.SaveChanges();
                }
                catch (System.Data.Entity.Validation.DbEntityValidationException dBex)
                {
                    foreach (var dbeve in dBex.EntityValidationErrors)
                    {
                        foreach (var dbve in dbeve.ValidationErrors)
                        {
                            AppLog.Error("CustomObjectShapeDAO", "SaveCustomObjectShapes(2)", "Error in record - CustomObjectShapeID: " + customObjectShapeId + ", == >Property: " + dbve.PropertyName + ", Error: " + dbve.ErrorMessage ?? "", "");
                        }
                    }
                    isErrorsOccured = true;
                }
                catch (System.Data.Entity.Core.UpdateException dex)
                {
                    AppLog.Error("CustomObjectShapeDAO", "SaveCustomObjectShapes(3)", "Error in record - CustomObjectShapeID: " + customObjectShapeId + ", Error Message: " + dex.ToString(), "");
                    isErrorsOccured = true;
                }
                catch (DbUpdateException ex)
                {
                    AppLog.Error("CustomObjectShapeDAO", "SaveCustomObjectShapes(4)", "Error in record - CustomObjectShapeID: " + customObjectShapeId + ", Error Message: " + ex.ToString(), "");
                    isErrorsOccured = true;
                }
                catch (Exception ex)
                {
                    isErrorsOccured = true;
                    AppLog.Error("CustomObjectShapeDAO", "SaveCustomObjectShapes(5)", "Error in record - CustomObjectShapeID: " + customObjectShapeId + ", Error Message: " + ex.ToString(), "");
                }
            }
            return isErrorsOccured;
        }

        private static string GetShapeImagePath(string imageFolder, string imageName)
        {
            string folder = Path.GetFullPath(imageFolder);
            // The trailing separator makes the prefix test match whole folder names. For a folder
            // C:\App\Images the prefix becomes C:\App\Images\, so C:\App\ImagesOld\a.png does not
            // pass.
            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                folder += Path.DirectorySeparatorChar;
            }
            // A rooted imageName replaces the folder in Path.Combine, and GetFullPath resolves
            // ".." segments, so both cases reach the prefix check below.
            string filePath = Path.GetFullPath(Path.Combine(folder, imageName ?? string.Empty));
            // For example, "chair.png" gives folder + chair.png and is returned. "..\chair.png"
            // resolves to the parent folder and throws. A null or empty name resolves to the
            // folder itself, whose length equals folder.Length, so it throws too.
            if (!filePath.StartsWith(folder, StringComparison.OrdinalIgnoreCase) || filePath.Length == folder.Length)
            {
                throw new InvalidOperationException("Invalid image file name: " + imageName);
            }
            return filePath;
        }
    }
}
