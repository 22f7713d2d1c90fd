// Palette swap for the whole screen: a pixel's brightness, with a little per-frame noise from
// offset, picks a colour from the palette texture, and shift (0 at home, 1 far out) picks the row.
uniform sampler2D texture;
uniform sampler2D palette;
uniform float shift;
uniform float offset;

void main()
{
    vec4 pixel = texture2D(texture, gl_TexCoord[0].xy);
    float noise = fract(sin(dot(gl_TexCoord[0].xy + offset, vec2(12.9898, 78.233))) * 43758.5453);
    float brightness = clamp(dot(pixel.rgb, vec3(0.299, 0.587, 0.114)) + (noise - 0.5) / 64.0, 0.0, 1.0);
    vec4 colour = texture2D(palette, vec2(brightness, shift));
    gl_FragColor = vec4(colour.rgb, pixel.a) * gl_Color;
}
