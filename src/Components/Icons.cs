/*
 * Supplies the components' toolbar bitmaps from base64 text embedded in the source, so no image
 * files or resources are needed alongside the assembly. The properties are expression-bodied, so
 * each access decodes its string through LoadImage again and returns a new Bitmap.
 */
using System;
using System.Drawing;
using System.IO;

namespace Grandstand.Components;

/// <summary>
/// Icon loader for grandstand components.
/// All icons are 24x24 pixels (Grasshopper standard).
/// </summary>
public static class Icons
{
    /// <summary>
    /// Each string must be valid base64 for image data that the Bitmap constructor can read;
    /// otherwise, reading the property throws.
    /// </summary>
    public static Bitmap StageSetupIcon => LoadImage(
        "iVBORw0KGgoAAAANSUhEUgAAABgAAAAYCAYAAADgdz34AAAAi0lEQVR4nGNgGAWjgFLASKzCT6lK/9HF+GbfI6ifkRyDSbGIiYFCwwmpYyRWEx8WVxKjBqsPiNGITRybT/AGETZDSJXHsADZFcSkEnR16L4g6ANKARM5qYYQQDYHpw+IDR5C6lkYSABG037BXXYui40oBzCRYzg2Pi5A30geUAvOoYU5sXEwChgIAQC/5Dwevy9zmAAAAABJRU5ErkJggg=="
    );

    public static Bitmap TierConfigIcon => LoadImage(
        "iVBORw0KGgoAAAANSUhEUgAAABgAAAAYCAYAAADgdz34AAAAW0lEQVR4nGNgGAUDDRjJ1rni/3+cchGMcHOZqG44mjx5FpAARqoFEYhIJCTPSM0UQ54PVhCfYsizgEIwEiyIID7FYAOM1EwxhH1AYYoZpHEwtCyIoCzFMAxLAADAlBsib71OJwAAAABJRU5ErkJggg=="
    );

    public static Bitmap VariableCIcon => LoadImage(
        "iVBORw0KGgoAAAANSUhEUgAAABgAAAAYCAYAAADgdz34AAAAl0lEQVR4nGNgGAWjgBjwt3LF/5SUlBPY5JgYqADSX+85OVPUxZwmFqSkpJzAZTjFFqSkpJyYM2eOBT41TLQ0nGwLUog0nCwLUkgwHAQYqRmhzO0RjDRJplQBKSkpJ0AZCoRJ0cdEi3AnyYIUCgzHG8mgoMBVBGCLTJJ9gK98GbAIJcoHlIY5XgtgGYkaLmfAZgHNwpyWAABDQVAKRWu16wAAAABJRU5ErkJggg=="
    );

    public static Bitmap FixedCIcon => LoadImage(
        "iVBORw0KGgoAAAANSUhEUgAAABgAAAAYCAYAAADgdz34AAAAn0lEQVR4nGNgGAV0BTum/E9JSTlBM/NTQIbvmPIfWYyJmobPCTEwRxdnoprhc+ZYYJNjoqXhFFuQQsBwEGAkO7WsuXASW5iDgUcOI0U+SMFnONWS4g7U5IgLUC2ZUsWCFCIilWwLUsgwnHAq2gEJZ5yRipRayPZBCl1SDAWAidTCiyoWkBuhRFlATcNBgJGoYPEgnFpwARQf0Cy10BIAAJykUVL7hpHUAAAAAElFTkSuQmCC"
    );

    public static Bitmap Build3DIcon => LoadImage(
        "iVBORw0KGgoAAAANSUhEUgAAABgAAAAYCAYAAADgdz34AAAAtklEQVR4nGNgGAVDDiya/e8/KeoZKTE4LpWJoH4mcg0n1jeM1AqOOBy+YaJWWC/CoR7D1pyY5//N7MUZyAX3r39lqO/jhZvLgk3RqYMvwTQpFoEMJjmSYRaRazhOHxDrm/t4DCYpmWLzDTGGE+UDdEtExXgYSAFE+4BcQHMLGHFJgPIDNnF8QYSc/gn6YMoSSaILQlyGgwBRhuQg+QbdB7gMJikOpuDwDSHDyQKNRZ9JKgSHPgAAS8JHQg6mkFQAAAAASUVORK5CYII="
    );

    public static Bitmap CapacityIcon => LoadImage(
        "iVBORw0KGgoAAAANSUhEUgAAABgAAAAYCAYAAADgdz34AAAApklEQVR4nM2TwQ2AIAxF+cSLVxdwEodxModxEhfwyrGeSAhBaCmgP/Fi0r7f32JMZ0Fa4I6V4n/zfkENcInGHJDlArgmYiNNAV4h5BVA50L+K+WcUxLgm2rkp2BFRIopwHWP7YbkosRLpsrYrKQJVUQ11biSQND6euKddXloocYCEJyiRgj6jI8IyikQ1X+zZFROgURdsREx3kbOENspJUCtru7fegADokiBNxgMlAAAAABJRU5ErkJggg=="
    );

    private static Bitmap LoadImage(string base64)
    {
        // Convert.FromBase64String throws FormatException on malformed text, so a bad string fails
        // when its icon is requested, not when the class loads.
        byte[] bytes = Convert.FromBase64String(base64);
        using var ms = new MemoryStream(bytes);
        // The caller receives a new Bitmap on every call and owns it.
        return new Bitmap(ms);
    }
}
